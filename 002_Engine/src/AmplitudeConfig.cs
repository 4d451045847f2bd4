/// <summary>
/// Holds a key and a sandbox key, both set once through the constructor and read-only from outside.
/// </summary>
public class AmplitudeConfig
{
    public AmplitudeConfig(string key, string sandboxKey)
    {
        Key = key;
        SandboxKey = sandboxKey;
    }

    public string Key { get; private set; }

    public string SandboxKey { get; private set; }
}
