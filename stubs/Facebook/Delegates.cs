// Stand-in for the Facebook SDK (FacebookDelegate, InitDelegate, HideUnityDelegate): the callback types of FB.
public delegate void FacebookDelegate(FBResult result);

public delegate void InitDelegate();

public delegate void HideUnityDelegate(bool isGameShown);
