/*
 * Collects per-platform settings for analytics, ads, payments, app rating and purchasable credit
 * packages as static members of PlatformConstants. The small config classes take their values only
 * in their constructors. The static constructor fills the metric, ad and payment lists. The
 * generic getters then look up an entry by its exact runtime type, so GetAdConfig<TapjoyConfig>()
 * returns the registered Tapjoy entry, or null if there is none.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The three empty bases group the config classes, but the lookup lists hold object and match on
/// exact type, so these bases play no part in retrieval.
/// </summary>
public class AdConfig
{
}

public class MetricConfig
{
}

public class PaymentConfig
{
}

public class ChartboostConfig : AdConfig
{
    public ChartboostConfig(string id, string signature)
    {
        Id = id;
        Signature = signature;
    }

    public string Id { get; private set; }

    public string Signature { get; private set; }
}

public class FlurryConfig : MetricConfig
{
    public FlurryConfig(string key, string sandboxKey)
    {
        Key = key;
        SandboxKey = sandboxKey;
    }

    public string Key { get; private set; }

    public string SandboxKey { get; private set; }
}

public class GooglePaymentConfig : PaymentConfig
{
    public GooglePaymentConfig(string storeKey)
    {
        StoreKey = storeKey;
    }

    public string StoreKey { get; private set; }
}

public class PlayhavenConfig : AdConfig
{
    public PlayhavenConfig(string token, string secret)
    {
        Token = token;
        Secret = secret;
    }

    public string Token { get; private set; }

    public string Secret { get; private set; }
}

public class RateAppConfig
{
    public RateAppConfig(string url)
    {
        Url = url;
    }

    public string Url { get; private set; }
}

public class TapjoyConfig : AdConfig
{
    public TapjoyConfig(string id, string key)
    {
        Id = id;
        Key = key;
    }

    public string Id { get; private set; }

    public string Key { get; private set; }
}


public class PlatformConstants
{
    /// <summary>
    /// These lists are typed as object, so an entry need not derive from the matching base class.
    /// </summary>
    private static List<object> MetricConfigs = new List<object>();
    private static List<object> AdConfigs = new List<object>();
    private static List<object> PaymentConfigs = new List<object>();

    public static RateAppConfig RateAppConfig = null;

    /// <summary>
    /// This config is built by its field initializer rather than in the static constructor like the
    /// others.
    /// </summary>
    public static AmplitudeConfig AmplitudeConfig = new AmplitudeConfig("AMPLITUDE_API_KEY", "AMPLITUDE_SANDBOX_API_KEY");

    public static string FACEBOOK_APP_ID = string.Empty;
    public static string APP_PREFIX = "kf";
    public static string LINK_SCHEME = "slotskingsfortune";
    public static string GAME_VERSION = "1.11.0";
    public static string STATS_GAME_VERSION = "1.11.0";
    public static string S3_BASE = "https://s3-us-west-1.amazonaws.com/studio-bucket/KingsFortune";
    public static string SUPPORT_EMAIL = "kingsfortunesupport@studio.example";
    public static string HIGHEST_WIN_LEADERBOARD_NAME = "KFHighestWinLeaderboard";
    public static string TANGO_NAME = "SlotsKingsFortune";

    /// <summary>
    /// This relies on APP_PREFIX being declared earlier, because static field initializers run in
    /// textual order. Each product name therefore begins with that prefix, for example
    /// kf_credits_3300_199a.
    /// </summary>
    public static List<PurchasePackage> PurchasePackages = new List<PurchasePackage>() {
        new PurchasePackage(APP_PREFIX + "_credits_2500000_9999a",       1000000,       2500000,   150f,   9999f,  0 , 0.0),
        new PurchasePackage(APP_PREFIX + "_credits_700000_4999a",         400000,        700000,    75f,   4999f,  1 , 0.0),
        new PurchasePackage(APP_PREFIX + "_credits_300000_1999a",         200000,        300000,    50f,   1999f,  2 , 0.0),
        new PurchasePackage(APP_PREFIX + "_credits_78000_999a",            60000,         78000,    30f,    999f,  3 , 0.0),
        new PurchasePackage(APP_PREFIX + "_credits_12000_499a",            10000,         12000,    20f,    499f,  4 , 0.0),
        new PurchasePackage(APP_PREFIX + "_credits_3300_199a",              3000,          3300,    10f,    199f,  5 , 0.0),
        
        new PurchasePackage(APP_PREFIX + "_credits_1000000_999a_1mfor10",  1000000,       1000000,    10f,    999f, 99 , 0.0),
        new PurchasePackage(APP_PREFIX + "_credits_1800000_4999a_150more", 1800000,       1800000,    10f,   4999f, 99 , 0.0),
        new PurchasePackage(APP_PREFIX + "_credits_120000_999a_50more",     120000,        120000,    10f,    999f, 99 , 0.0),
        new PurchasePackage(APP_PREFIX + "_credits_156000_999a_100more",    156000,        156000,    10f,    999f, 99 , 0.0),
        new PurchasePackage(APP_PREFIX + "_credits_2500000_4999a_50off",   2500000,       2500000,    10f,   4999f, 99 , 0.0),
        new PurchasePackage(APP_PREFIX + "_credits_2500000_1999a_80off",   2500000,       2500000,    10f,   1999f, 99 , 0.0),
        new PurchasePackage(APP_PREFIX + "_credits_300000_999a_50off",      300000,        300000,    10f,    999f, 99 , 0.0),
        new PurchasePackage(APP_PREFIX + "_credits_450000_1999a_50more",    450000,        450000,    10f,   1999f, 99 , 0.0),
        new PurchasePackage(APP_PREFIX + "_credits_5000000_9999a_100more", 5000000,       5000000,    10f,   9999f, 99 , 0.0),
        new PurchasePackage(APP_PREFIX + "_credits_600000_1999a_100more",   600000,        600000,    10f,   1999f, 99 , 0.0),
        new PurchasePackage(APP_PREFIX + "_credits_700000_1999a_50off",     700000,        700000,    10f,   1999f, 99 , 0.0)
    };

    /// <summary>
    /// Runs once, after all field initializers and before first use of any static member, so
    /// outside readers never see the null RateAppConfig. Assigning MetricConfigs and AdConfigs here
    /// discards the empty lists their initializers created, while PaymentConfigs keeps its initial
    /// list and gains one entry.
    /// </summary>
    static PlatformConstants()
    {
        MetricConfigs = new List<object>()
        {
            new FlurryConfig("FLURRY_API_KEY", "FLURRY_SANDBOX_API_KEY"),
            new AdjustConfig("ADJUST_APP_TOKEN")
        };

        AdConfigs = new List<object>()
        {
            new PlayhavenConfig("PLAYHAVEN_TOKEN", "PLAYHAVEN_SECRET"),
            new ChartboostConfig("CHARTBOOST_APP_ID", "CHARTBOOST_APP_SIGNATURE"),
            new TapjoyConfig("TAPJOY_APP_ID", "TAPJOY_SECRET_KEY")
        };

        PaymentConfigs.Add(new GooglePaymentConfig("GOOGLE_PLAY_LICENSE_KEY"));

        RateAppConfig = new RateAppConfig("market://details?id=com.examplestudio.SlotsKingsFortune");
    }

    /// <summary>
    /// Projects ProductName in list order into a new array, so changing the result leaves
    /// PurchasePackages untouched.
    /// </summary>
    public static string[] GetPackageNames()
    {
        return PurchasePackages.Select(p => p.ProductName).ToArray();
    }

    /// <summary>
    /// The three getters share GetConfigFromList and differ only in which list they search.
    /// </summary>
    public static ConfigType GetMetricConfig<ConfigType>() where ConfigType : class
    {
        return GetConfigFromList<ConfigType>(MetricConfigs);
    }

    public static ConfigType GetAdConfig<ConfigType>() where ConfigType : class
    {
        return GetConfigFromList<ConfigType>(AdConfigs);
    }

    public static ConfigType GetPaymentConfig<ConfigType>() where ConfigType : class
    {
        return GetConfigFromList<ConfigType>(PaymentConfigs);
    }

    /// <summary>
    /// Matching is by exact runtime type, not assignability. Asking for AdConfig returns null even
    /// though the ad list holds subclasses of it, and if a type were registered twice only the
    /// first entry would come back.
    /// </summary>
    private static ConfigType GetConfigFromList<ConfigType>(List<object> list) where ConfigType : class
    {
        if (list == null)
        {
            return null;
        }

        System.Type lookup = typeof(ConfigType);

        // The as cast cannot fail after the exact type test, so a null result means only that no
        // entry of that type was found.
        return list.FirstOrDefault((object config) => (config.GetType() == lookup)) as ConfigType;
    }
}
