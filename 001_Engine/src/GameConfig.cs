/*
 * Holds the game-wide configuration as a lazily created singleton filled from a binary Excel
 * workbook. LoadConfig walks every sheet and sends each known sheet name to its populate method,
 * building the level table, the exp-per-doober table and the quest dictionary. The calculation
 * methods then read those tables, so LoadConfig must run before CalculateLevelForExp,
 * CalculateLuck, HighestLevel or GetQuest is called. NumberOfXpDoobers is the only method with a
 * fallback when its table was never loaded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

using Excel;

namespace Engine {
    public class GameConfig : BaseConfig {
        /// <summary>
        /// Created on first access through Instance; the private constructor keeps other code from
        /// making a second one.
        /// </summary>
        private static GameConfig instance;

        private List<Level> levels;
        private List<int> xpPerDoober;
        public Dictionary<string, Quest> Quests { get; set; }

        private GameConfig() {
            Loaded = false;
        }

        public static GameConfig Instance {
            get {
                if(instance == null) {
                    instance = new GameConfig();
                }
                return instance;
            }
        }

        public List<Level> Levels { get { return levels; } }
        public bool Loaded { get; set; }
        public List<int> XPPerDoober { get { return xpPerDoober; } }
        /// <summary>
        /// CalculateLuck uses LFBM1 as the multiplier and LFBA1 as the offset of its low-balance
        /// term.
        /// </summary>
        public double LFBM0 { get; set; }
        public double LFBA0 { get; set; }
        public double LFBM1 { get; set; }
        public double LFBA1 { get; set; }

        public void LoadConfig(Stream fileStream) {
            // Sheets whose names match no case are skipped, and Loaded becomes true only after the
            // loop finishes without an exception.
            using(IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream)) {
                do {
                    switch(excelReader.Name) {
                        case "Game":
                            // The "Game" sheet is handled by PopulateMachineConfig, which this
                            // class inherits from BaseConfig.
                            PopulateMachineConfig(excelReader);
                            break;
                        case "Levels":
                            PopulateLevels(excelReader);
                            break;
                        case "Doobers":
                            PopulateDooberTable(excelReader);
                            break;
                        case "Quests":
                            PopulateQuests(excelReader);
                            break;
                    }
                } while(excelReader.NextResult());
            }

            Loaded = true;
        }

        private void PopulateLevels(IExcelDataReader excelReader) {
            levels = new List<Level>();

            excelReader.Read(); // skip header row

            // Reading stops at the first row whose level number is not positive, so any rows after
            // a 0 or blank level are ignored.
            while(excelReader.Read() && excelReader.GetInt32(0) > 0) {
                Level l = new Level() {
                    LevelNum = excelReader.GetInt32(0),
                    RequiredExp = excelReader.GetDouble(1),
                    ExpSpinMultiplier = excelReader.GetDouble(2),
                    CreditGrant = excelReader.GetDouble(3),
                    DailyBonus = excelReader.GetDouble(4),
                    DialogType = excelReader.GetString(5),
                    WinPointsGrant = excelReader.GetDouble(6),
                    LevelLuckFactor = excelReader.GetDouble(7),
                    LevelLuckFactor1 = excelReader.GetDouble(8),
                    LowBalanceThreshold0 = excelReader.GetDouble(9),
                    LowBalanceThreshold1 = excelReader.GetDouble(10),
                    LowBalanceThreshold2 = excelReader.GetDouble(11),
                    WinPointsOnCollect = excelReader.GetDouble(12),
                    QuestSmallReward = excelReader.GetDouble(13),
                    QuestMediumReward = excelReader.GetDouble(14),
                    QuestLargeReward = excelReader.GetDouble(15),
                    ExpMultiplier0 = excelReader.GetDouble(16),
                    ExpMultiplier1 = excelReader.GetDouble(17),
                    ExpMultiplier2 = excelReader.GetDouble(18),
                    ExpMultiplier3 = excelReader.GetDouble(19)
                };
                levels.Add(l);
            }
        }

        /// <summary>
        /// Rows with an empty name are skipped, and a repeated name replaces the earlier quest.
        /// </summary>
        private void PopulateQuests(IExcelDataReader excelReader) {
            Quests = new Dictionary<string, Quest>();

            excelReader.Read(); // skip header row
            while(excelReader.Read()) {
                if(!String.IsNullOrEmpty(excelReader.GetString(0))) {
                    Quest q = new Quest() {
                        Name = excelReader.GetString(0),
                        Title = excelReader.GetString(1),
                        Description = excelReader.GetString(2),
                        ResourceTarget = excelReader.GetDouble(3),
                        TrackedResource = excelReader.GetString(4),
                        ClearedResourceOnComplete = excelReader.GetString(5),
                        RewardCredits = excelReader.GetDouble(6),
                        RewardExpSize = excelReader.GetString(7),
                        AllOrNothing = excelReader.GetBoolean(8)
                    };
                    Quests[q.Name] = q;
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown name. Quests must already be filled by a "Quests" sheet.
        /// </summary>
        public Quest GetQuest(string questName) {
            if(Quests.ContainsKey(questName)) {
                return Quests[questName];
            }
            return null;
        }

        /// <summary>
        /// Walks the levels in order and stops at the first one whose RequiredExp exceeds exp, so
        /// the table must be sorted by ascending RequiredExp. For levels needing 0, 100 and 300
        /// exp, an exp of 200 gives the 100 level and (200-100)/(300-100) = 0.5. At the top level
        /// the percentage stays 0, and an exp below the first requirement leaves Level null.
        /// </summary>
        public LevelWithPercentage CalculateLevelForExp(double exp) {
            Level nextLevel = null;
            Level lastLevel = null;

            for(int i = 0; i < GameConfig.Instance.Levels.Count; i++) {
                if(exp >= GameConfig.Instance.Levels[i].RequiredExp) {
                    lastLevel = GameConfig.Instance.Levels[i];
                    if(i + 1 < GameConfig.Instance.Levels.Count) {
                        nextLevel = GameConfig.Instance.Levels[i + 1];
                    } else {
                        nextLevel = null;
                    }
                } else {
                    break;
                }
            }

            float percentage = 0;
            if(nextLevel != null) {
                percentage = (float)((exp - lastLevel.RequiredExp) / (nextLevel.RequiredExp - lastLevel.RequiredExp));
            }
            return new LevelWithPercentage() {
                Level = lastLevel,
                Percent = percentage
            };
        }

        /// <summary>
        /// Variant 0 uses LevelLuckFactor with LowBalanceThreshold1, and any other variant uses
        /// LevelLuckFactor1 with LowBalanceThreshold2. The level term drops to 0 on the highest
        /// level. Below the threshold, the low-balance term is BetAmount / Credits * LFBM1 + LFBA1,
        /// clamped to 0..1. For example, a bet of 10 with 100 credits, LFBM1 = 2 and LFBA1 = 0.1
        /// gives 0.3. The larger of the two terms wins.
        /// </summary>
        public double CalculateLuck(User user, int variant) {
            double cLevel;
            if(variant == 0) {
                cLevel = user.Level.LevelLuckFactor;
            } else {
                cLevel = user.Level.LevelLuckFactor1;
            }

            var nextLevel = Levels.Find(l => l.LevelNum == user.Level.LevelNum + 1);
            if(nextLevel == null) {
                cLevel = 0;
            }

            double cLowBalance = 0;
            if(variant == 0) {
                if(user.Credits < user.Level.LowBalanceThreshold1) {
                    cLowBalance = user.BetAmount / user.Credits * LFBM1 + LFBA1;
                }
            } else {
                if(user.Credits < user.Level.LowBalanceThreshold2) {
                    cLowBalance = user.BetAmount / user.Credits * LFBM1 + LFBA1;
                }
            }

            cLowBalance = Math.Min(cLowBalance, 1);
            cLowBalance = Math.Max(cLowBalance, 0);

            return Math.Max(cLevel, cLowBalance);
        }

        /// <summary>
        /// Relies on the level list being non-empty and sorted, so that its last entry is the top
        /// level.
        /// </summary>
        public Level HighestLevel() {
            return Levels[Levels.Count - 1];
        }

        private void PopulateDooberTable(IExcelDataReader excelReader) {
            xpPerDoober = new List<int>();
            // Seeding index 0 puts the first data row at index 1, so the value for level n sits at
            // index n.
            xpPerDoober.Add(1);
            excelReader.Read(); // skip header row

            while(excelReader.Read()) {
                xpPerDoober.Add(excelReader.GetInt32(1));
            }
        }

        /// <summary>
        /// A level past the table's end uses the last entry. For example, 130 exp at 25 exp per
        /// doober floors to 5. Any count under 4 is raised to 4, so 50 exp gives 4 rather than 2.
        /// </summary>
        public int NumberOfXpDoobers(int level, double expAmount) {
            if(xpPerDoober == null) {
                // sane default
                return 4;
            }

            int expPerDoober;
            if(level >= xpPerDoober.Count) {
                expPerDoober = xpPerDoober[xpPerDoober.Count - 1];
            } else {
                expPerDoober = xpPerDoober[level];
            }

            int doobers = Convert.ToInt32(Math.Floor(expAmount / expPerDoober));
            if(doobers < 4) doobers = 4;

            return doobers;
        }
    }
}
