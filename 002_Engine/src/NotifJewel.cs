using UnityEngine;

/// <summary>
/// Notification marker that stays hidden until the user date stored under DateTimeKey has passed.
/// </summary>
public class NotifJewel : MonoBehaviour {

	public string DateTimeKey ;

	void Start () {
		
		if( UserManager.Instance.User.Dates.ContainsKey(DateTimeKey) &&
			UserManager.Instance.User.Dates[DateTimeKey] > System.DateTime.UtcNow )
		{
			this.gameObject.SetActive(false) ;
		}
	}
	
	public void Trigger()
	{
		// Snoozes for a fractional 5 to 8 days from now, in UTC like the check in Start.
		var randDays = UnityEngine.Random.Range(5f,8f) ;
		UserManager.Instance.User.Dates[DateTimeKey] = System.DateTime.UtcNow.AddDays(randDays) ;
		this.gameObject.SetActive(false) ;		
	}
}
