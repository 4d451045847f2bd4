/// <summary>
/// The app token of the Adjust install-tracking service, kept with the other metric configs.
/// </summary>
public class AdjustConfig : MetricConfig
{
    public AdjustConfig(string appToken)
    {
        AppToken = appToken;
    }

    public string AppToken { get; private set; }
}
