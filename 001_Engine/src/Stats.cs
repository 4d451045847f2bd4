/*
 * Holds per-user counters and timestamps as a settable bag, with two dictionaries that total
 * credit amounts under a source string. The constructor starts counts at zero, leaves dates unset
 * and starts SessionDataFlushed as true.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
	
	public class Stats
	{
		public DateTime? InstallDate { get; set; }
		public bool PayerStatus { get; set; } //has this user ever made a purchase?
		public DateTime? LastPlayed { get; set; }
		public DateTime? LastPlayedDay { get; set; }
		public double SumPurchases { get; set; }
		public DateTime? LastPurchase { get; set; }
		public double FirstPurchasePrice { get; set; }
		public int TotalTransactions { get; set; }
		public int? FirstPurchaseLevel { get; set; }
		public int? FirstPurchaseTenure { get; set; }
		public DateTime? LastPossibleSessionEnd { get; set; }
		public int SpinCount { get; set; }
		public double SumBets { get; set; }
		public int BetCount { get; set; }
		public Dictionary<string, double> CreditInflow { get; set; }
		public Dictionary<string, double> CreditOutflow { get; set; }
		public bool HasSpunOnceThisSession { get; set; }
		public bool SessionDataFlushed { get; set; }

		/// <summary>
		/// Properties not assigned here, such as LastPlayedDay, FirstPurchaseLevel and
		/// LastPossibleSessionEnd, keep their default null.
		/// </summary>
		public Stats()
		{
			InstallDate = null;
			PayerStatus = false;
			LastPlayed = null;
			BetCount = 0;
			SpinCount = 0;
			TotalTransactions = 0;
			SumBets = 0;
			FirstPurchasePrice = 0;
			SumPurchases = 0;
			LastPurchase = null;
			CreditInflow = new Dictionary<string, double>();
			CreditOutflow = new Dictionary<string, double>();
			HasSpunOnceThisSession = false;
			SessionDataFlushed = true;
		}

		/// <summary>
		/// Creates the source key at 0.0 on first use, then adds amount. A negative amount lowers
		/// the total: 10 then -3 leaves 7.
		/// </summary>
		public void TrackInflow(string source, double amount) {
			if(!CreditInflow.ContainsKey(source)) CreditInflow.Add(source, 0.0);
			CreditInflow[source] += amount;
		}

		/// <summary>
		/// Mirrors TrackInflow for CreditOutflow, kept as a separate tally per source.
		/// </summary>
		public void TrackOutflow(string source, double amount) {
			if (!CreditOutflow.ContainsKey(source)) CreditOutflow.Add(source, 0.0);
			CreditOutflow[source] += amount;
		}
	}
}
