/*
 * Models a player's state as a name-keyed resource table, with Credits and Exp exposed as
 * properties, plus stats, friends, dates and settings. The constructor seeds 100 Credits and 0 Exp
 * but leaves Dates, friends, incentives and the mod history null. EnsureSetup fills those in, so
 * it must run before code uses them. Resource changes go through UpdateResource, which adds a
 * delta and caps Exp. The level is derived on each read by scanning GameConfig.Instance.Levels
 * against Exp. CheckLevelUp compares it with HighestGrantedLevel so rewards are granted once per
 * level.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
	public class User
	{
		public string UserID { get; set; }
		public Dictionary<string, Resource> Resources { get; set; }
		public Stats Stats { get; set; }
		public string CurrentVersion { get; set; }
		public int CurrentLobby { get; set; }
		public List<string> UserModHistory { get; set; }
		public BundleConfig LastBundleConfig { get; set; }
		public List<Incentive> PendingIncentives { get; set; }
		public BuffManager BuffManager { get; set; }
		public Dictionary<string, DateTime> Dates { get; set; }
		public Dictionary<string, FBFriend> FBFriends { get; set; }
		public Dictionary<string, TangoFriend> TangoFriends { get; set; }
		public TangoProfile TangoProfile { get; set; }
		public int HighestGrantedLevel { get; set; }
		public DateTime? SaveDate { get; set; }
		public int SaveCycle { get; set; }
		public bool IsFBUser { get; set; }
		public bool MuteSound { get; set; }
		public bool MuteMusic { get; set; }
		public DoubleOrNothingData DoubleOrNothingData { get; set; }
		
		/// <summary>
		/// Both accessors index Resources directly, so they throw KeyNotFoundException if the
		/// Credits or Exp entry is missing.
		/// </summary>
		public double Credits {
			get { return Resources["Credits"].Count; }
			set { Resources["Credits"].Count = value; }
		}
		public double Exp {
			get { return Resources["Exp"].Count; }
			set { Resources["Exp"].Count = value; }
		}
		/// <summary>
		/// Keeps the last level whose RequiredExp is at most Exp and stops at the first miss, which
		/// relies on Levels being in ascending RequiredExp order. With requirements 0, 100 and 250,
		/// Exp 120 gives the second level. Exp below the first requirement yields null.
		/// </summary>
		public Level Level {
			get {
				Level level = null;
				for (int i = 0; i < GameConfig.Instance.Levels.Count; i++) {
					if (Exp >= GameConfig.Instance.Levels[i].RequiredExp) {
						level = GameConfig.Instance.Levels[i];
					} else {
						break;
					}
				}
				
				return level;
			}
		}
		public DateTime LastCollection { get; set; }
		
		public User() {
			Resources = new Dictionary<string, Resource>();
			Resources.Add("Credits", new Resource() { Name = "Credits", Count = 100 });
			Resources.Add("Exp", new Resource() { Name = "Exp", Count = 0 });
			BetAmount = 5;
			HighestGrantedLevel = 1;
			LastCollection = DateTime.MinValue;
			Stats = new Stats();
			BuffManager = new BuffManager();
			IsFBUser = false;
		}
		
		/// <summary>
		/// Repairs state in place, assigning each field only when it is null. CurrentLobby is the
		/// exception: it is forced to 1 unless it is 1 or 2. BuffManager is always replaced,
		/// discarding any existing instance.
		/// </summary>
		public void EnsureSetup() {
			if (UserModHistory == null)
				UserModHistory = new List<string>();

			if (UserID == null)
				UserID = Guid.NewGuid().ToString();

			if (PendingIncentives == null)
				PendingIncentives = new List<Incentive>();

			if (Dates == null)
				Dates = new Dictionary<string, DateTime>();
			
			if (CurrentLobby != 1 && CurrentLobby != 2)
				CurrentLobby = 1;
			
			if (FBFriends == null)
				FBFriends = new Dictionary<string, FBFriend>();

			if (DoubleOrNothingData == null)
				DoubleOrNothingData = new DoubleOrNothingData();

			if (TangoFriends == null)
				TangoFriends = new Dictionary<string, TangoFriend>();
			
			BuffManager = new BuffManager();
		}
		
		public double BetAmount { get; set; }
		
		/// <summary>
		/// Applies each entry in list order as a delta through UpdateResource.
		/// </summary>
		public void UpdateResources(List<Resource> resources) {
			foreach (Resource res in resources) {
				UpdateResource(res);
			}
		}
		
		/// <summary>
		/// Treats res.Count as a delta added to the stored count, creating the entry at 0 first.
		/// Only Exp is capped at the highest level's RequiredExp: with a cap of 5000, adding 300 to
		/// 4900 leaves 5000.
		/// </summary>
		public void UpdateResource(Resource res)
		{
			if (!Resources.ContainsKey(res.Name)) {
				Resources[res.Name] = new Resource() { Name = res.Name, Count = 0 };
			}
			
			Resources[res.Name].Count += res.Count;
			if (res.Name == "Exp") {
				//cap exp at max level exp
				Level highestLevel = GameConfig.Instance.HighestLevel();
				if (Resources[res.Name].Count > highestLevel.RequiredExp) {
					Resources[res.Name].Count = (highestLevel.RequiredExp);
				}
			}
		}
		
		/// <summary>
		/// Unlike reading Resources directly, a missing name is inserted with Count 0, so even this
		/// lookup changes the table.
		/// </summary>
		public Resource GetResource(string name) {
			if (!Resources.ContainsKey(name)) {
				Resources[name] = new Resource() { Name = name, Count = 0 };
			}
			return Resources[name];
		}
		
		public void PrepForSave() {
		}

		public void GrantWinPoints(double amount)
		{
			Resource res = new Resource() { Name = "WinPoints", Count = amount };
			UpdateResource(res);
		}

		/// <summary>
		/// Subtracts each positive Credits entry in resources from WinPoints, ignoring other names
		/// and non-positive counts. The result is floored at 0, so WinPoints 50 drained by Credits
		/// 30 and 40 ends at 0 rather than -20.
		/// </summary>
		public void DrainWinPoints(List<Resource> resources)
		{
			//Default WinPoints to exist
			if (!Resources.ContainsKey("WinPoints")) {
				Resources["WinPoints"] = new Resource() { Name = "WinPoints", Count = 0 };
			}
			//Remove the win point from the drainage resource
			foreach (Resource res in resources) {
				if (res.Name == "Credits" && res.Count > 0) {
					Resources["WinPoints"].Count -= res.Count;
				}
			}
			//Reset to a nominal value in a situation where UserMigration or other situation caused
			//WinPoints to have a negative drain on level up
			if (Resources["WinPoints"].Count < 0)
				Resources["WinPoints"].Count = 0;
		}

		/// <summary>
		/// Recomputes the level the same way as the Level property. It returns true only when that
		/// level exceeds HighestGrantedLevel. With migrate true the new level is recorded without
		/// granting Credits or WinPoints.
		/// </summary>
		public bool CheckLevelUp(bool migrate = false)
		{
			Level level = null;
			for (int i = 0; i < GameConfig.Instance.Levels.Count; i++) {
				if (Exp >= GameConfig.Instance.Levels[i].RequiredExp) {
					level = GameConfig.Instance.Levels[i];
				} else {
					break;
				}
			}
			
			if (level != null && level.LevelNum > HighestGrantedLevel) {
				if (!migrate) {
					// Pays only the reached level's CreditGrant and WinPointsGrant. Skipping from
					// level 2 to 4 at once grants level 4's rewards alone, and HighestGrantedLevel
					// jumps straight to 4.
					UpdateResource(new Resource() { Name = "Credits", Count = Level.CreditGrant });
					GrantWinPoints(Level.WinPointsGrant);
				}
				HighestGrantedLevel = Level.LevelNum;
				return true;
			}
			return false;
		}

		public Resource CollectBonus() {
			// Pays the current level's DailyBonus when more than four hours of local time have
			// passed since LastCollection. The constructor's DateTime.MinValue makes the first
			// call pay. Otherwise it returns null and leaves LastCollection unchanged.
			if (DateTime.Now - LastCollection > TimeSpan.FromHours(4)) {
				var res = new Resource() { Name = "Credits", Count = Level.DailyBonus };
				UpdateResource(res);
				LastCollection = DateTime.Now;
				return res;
			}
			return null;
		}
		
		/// <summary>
		/// Returns null for a key never set rather than throwing. Dates must already exist, which
		/// EnsureSetup guarantees.
		/// </summary>
		public DateTime? GetDate(string key) {
			if (Dates.ContainsKey(key))
				return Dates[key];
			else
				return null;
		}
		
		/// <summary>
		/// Inserts or overwrites the value for key.
		/// </summary>
		public void SetDate(string key, DateTime date) {
			Dates[key] = date;
		}
	}
}
