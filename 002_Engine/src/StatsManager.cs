using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Engine;

/// <summary>
/// The game's analytics front. Every event, with its parameters, is written to the log as one
/// "[Stats] ..." line; the analytics services behind it (Flurry, Adjust, Amplitude, Tango) are
/// not part of this build, so nothing is sent anywhere.
/// </summary>
public class StatsManager
{
    private static StatsManager instance;

    /// <summary>
    /// Events logged since the last upload; sendImmediately or ForceUpload flushes them.
    /// </summary>
    private int queuedEvents;
    private bool sessionOpen;
    private float sessionStartTime;
    /// <summary>
    /// Start times of the events logged as timed, by name, until EndTimedEvent.
    /// </summary>
    private Dictionary<string, float> timedEvents = new Dictionary<string, float>();

    private StatsManager()
    {
    }

    public static StatsManager Instance { get { if (instance == null) { instance = new StatsManager(); } return instance; } }

    /// <summary>
    /// Picks the production keys, or the sandbox keys when production is false.
    /// </summary>
    public void Init(bool production)
    {
        FlurryConfig flurry = PlatformConstants.GetMetricConfig<FlurryConfig>();
        AdjustConfig adjust = PlatformConstants.GetMetricConfig<AdjustConfig>();
        AmplitudeConfig amplitude = PlatformConstants.AmplitudeConfig;

        StringBuilder keys = new StringBuilder(production ? "production" : "sandbox");
        if (flurry != null)
            keys.Append(", Flurry ").Append(production ? flurry.Key : flurry.SandboxKey);
        if (adjust != null)
            keys.Append(", Adjust ").Append(adjust.AppToken);
        if (amplitude != null)
            keys.Append(", Amplitude ").Append(production ? amplitude.Key : amplitude.SandboxKey);

        Write("Init: " + keys);
    }

    /// <summary>
    /// A second start without an end in between is ignored, as is an end without a start.
    /// </summary>
    public void SessionStart()
    {
        if (sessionOpen)
            return;

        sessionOpen = true;
        sessionStartTime = Time.time;
        Write("SessionStart");
    }

    public void SessionEnd()
    {
        if (!sessionOpen)
            return;

        sessionOpen = false;
        Write("SessionEnd after " + (Time.time - sessionStartTime).ToString("0.0") + " s");
        ForceUpload();
    }

    /// <summary>
    /// timed starts a duration that EndTimedEvent with the same name closes. currencyAmount is the
    /// credit amount the event moved and eventValue a number sent with it; 0 leaves either out.
    /// </summary>
    public void LogEvent(string eventName, Dictionary<string, object> parameters, bool timed = false, double currencyAmount = 0, bool sendImmediately = false, int eventValue = 0, StatTarget target = StatTarget.All)
    {
        StringBuilder line = new StringBuilder("Event ").Append(eventName).Append(Describe(parameters));
        if (currencyAmount != 0)
            line.Append(" currency=").Append(currencyAmount);
        if (eventValue != 0)
            line.Append(" value=").Append(eventValue);
        if (timed)
        {
            timedEvents[eventName] = Time.time;
            line.Append(" (timed)");
        }
        line.Append(" to ").Append(target);

        Queue(line.ToString(), sendImmediately);
    }

    public void QuickEvent(string eventName, bool sendImmediately = false)
    {
        LogEvent(eventName, null, false, 0, sendImmediately);
    }

    public void EndTimedEvent(string eventName)
    {
        float start;
        if (timedEvents.TryGetValue(eventName, out start))
        {
            timedEvents.Remove(eventName);
            Write("EndTimedEvent " + eventName + " after " + (Time.time - start).ToString("0.0") + " s");
        }
    }

    public void Milestone(string name)
    {
        LogEvent("Milestone", new Dictionary<string, object> { { "name", name } });
    }

    /// <summary>
    /// First-time-user funnel steps. Each carries the user's spin count so far, so the funnel can
    /// be cut at the first spins.
    /// </summary>
    public void FTUESpin()
    {
        FTUEEvent("FTUE_Spin");
    }

    public void FTUECredits()
    {
        LogEvent("FTUE_Credits", new Dictionary<string, object> {
            { "spinCount", UserManager.Instance.User.Stats.SpinCount },
            { "credits", getCreditsBucketForBets(UserManager.Instance.User.Credits) }
        });
    }

    public void FTUEBonus()
    {
        FTUEEvent("FTUE_Bonus");
    }

    public void FTUEFreeSpin()
    {
        FTUEEvent("FTUE_FreeSpin");
    }

    public void FTUEBigWin()
    {
        FTUEEvent("FTUE_BigWin");
    }

    public void FTUEMilestone(string name)
    {
        LogEvent("FTUE_Milestone", new Dictionary<string, object> { { "name", name }, { "spinCount", UserManager.Instance.User.Stats.SpinCount } });
    }

    public void ForceUpload()
    {
        Write("Upload of " + queuedEvents + " queued events");
        queuedEvents = 0;
    }

    /// <summary>
    /// Sends the variant of every experiment the user is in.
    /// </summary>
    public void SendExperimentStats()
    {
        Dictionary<string, object> variants = new Dictionary<string, object>();
        foreach (string name in UserManager.Instance.GetAllExperimentNames())
        {
            variants[name] = UserManager.Instance.GetExperiment(name);
        }
        LogEvent("experiments", variants);
    }

    /// <summary>
    /// Sends the user's Facebook state: signed in, friends, and friends who play.
    /// </summary>
    public void SendSocialData()
    {
        User user = UserManager.Instance.User;
        int installed = 0;
        foreach (FBFriend friend in user.FBFriends.Values)
        {
            if (friend.Installed)
                installed++;
        }
        LogEvent("socialData", new Dictionary<string, object> {
            { "fbUser", user.IsFBUser },
            { "fbFriends", user.FBFriends.Count },
            { "fbAppFriends", installed }
        });
    }

    public void SetSocialStats(Dictionary<string, object> stats)
    {
        Write("User properties" + Describe(stats));
    }

    public void SetAge(int age)
    {
        Write("User age " + age);
    }

    /// <summary>
    /// 0 male, 1 female (as TangoManager maps the profile).
    /// </summary>
    public void SetGender(int gender)
    {
        Write("User gender " + gender);
    }

    public void TangoLogEvent(string eventName, Dictionary<string, object> parameters)
    {
        Write("Tango event " + eventName + Describe(parameters));
    }

    public void TangoQuickEvent(string eventName)
    {
        TangoLogEvent(eventName, null);
    }

    /// <summary>
    /// The band a credit amount falls in, e.g. 2500 gives "1K-9.9K".
    /// </summary>
    public string getCreditsBucketForBets(double credits)
    {
        if (credits <= 0) {
            return "0";
        } else if (credits < 100) {
            return "1-99";
        } else if (credits < 1000) {
            return "100-999";
        } else if (credits < 10000) {
            return "1K-9.9K";
        } else if (credits < 100000) {
            return "10K-99K";
        } else if (credits < 1000000) {
            return "100K-999K";
        } else {
            return "1M+";
        }
    }

    private void FTUEEvent(string eventName)
    {
        LogEvent(eventName, new Dictionary<string, object> { { "spinCount", UserManager.Instance.User.Stats.SpinCount } });
    }

    private void Queue(string line, bool sendImmediately)
    {
        queuedEvents++;
        Write(line);
        if (sendImmediately)
            ForceUpload();
    }

    private static string Describe(Dictionary<string, object> parameters)
    {
        if (parameters == null || parameters.Count == 0)
            return string.Empty;

        StringBuilder text = new StringBuilder(" {");
        bool first = true;
        foreach (KeyValuePair<string, object> parameter in parameters)
        {
            text.Append(first ? " " : ", ").Append(parameter.Key).Append("=").Append(parameter.Value);
            first = false;
        }
        return text.Append(" }").ToString();
    }

    private static void Write(string line)
    {
        Debug.Log("[Stats] " + line);
    }
}
