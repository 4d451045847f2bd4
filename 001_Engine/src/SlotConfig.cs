/*
 * Builds a slot machine's configuration from a binary Excel workbook, one sheet at a time. The
 * sheet name selects a parser that fills one part of the config: bets, symbols, reel weights,
 * paylines, payouts, anticipation or win sounds. Parsers depend on what earlier sheets loaded.
 * Reel layout, payouts and anticipation look up symbols by name, so the Symbols sheet must come
 * before them. Reel layout and paylines size themselves from ReelCount and VisibleSymbolsPerReel,
 * so those must be set first. Once loaded, the object answers queries such as the bets open at a
 * level or the sound for a win.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Excel;
using System.Data;


namespace Engine
{
    public class SlotConfig : MachineConfig
    {
        /// <summary>
        /// These backing lists stay null until their sheet is parsed, and the read-only properties
        /// below return them as they are, so a workbook without a given sheet leaves that property
        /// null.
        /// </summary>
        private List<Bet> bets;
        private List<Symbol> symbols;
        private List<string> symbolBG;
        private WeightedMachineLayout layout;
        private List<Payline> paylines;
        private List<Payout> payouts;
        private List<Anticipation> anticipation;

        /// <summary>
        /// None of these scalar settings is assigned in this class's own code; ReelCount and
        /// VisibleSymbolsPerReel must already hold their values when the ReelLayout and PayLines
        /// sheets are reached.
        /// </summary>
        public string Name { get; set; }
        public int MinLevel { get; set; }
        public double MinBet { get; set; }
        public string BetResource { get; set; }
        public bool ScalingBet { get; set; }
        public bool AutoSpin { get; set; }
        public double BigWinThreshold { get; set; }
        public double MegaWinThreshold { get; set; }
        public double UltraWinThreshold { get; set; }
        public string StickyPattern { get; set; }
        public string StickyClearPattern { get; set; }
        public int ReelCount { get; set; }
        public int VisibleSymbolsPerReel { get; set; }
        public string BackgroundScene { get; set; }
        public string ForegroundUISet { get; set; }
        public string BackgroundAudio { get; set; }
        public string SpinPattern { get; set; }
        public float SpinTimeBeforeFirstStop { get; set; }
        public float SpinTimeBetweenEachStop { get; set; }
        public float AccelerationTime { get; set; }
        public float DecelerationTime { get; set; }
        public float SpinningSpeed { get; set; }
        public string SpinSound { get; set; }
        public string StopSound { get; set; }
        public bool AvoidEdgeWilds { get; set; }
        public string AnticipationSpinSound { get; set; }
        public float AnticiationSpinTimeBetweenEachStop { get; set; }
        public float AnticipationDecelerationTime { get; set; }
        public float AnticipationSpinningSpeed { get; set; }


        public List<Bet> Bets
        {
            get
            {
                return bets;
            }
        }

        public List<Symbol> Symbols
        {
            get
            {
                return symbols;
            }
        }

        public List<string> SymbolBG
        {
            get
            {
                return symbolBG;
            }
        }

        public WeightedMachineLayout Layout
        {
            get
            {
                return layout;
            }
        }

        public List<Payline> Paylines
        {
            get
            {
                return paylines;
            }
        }

        public List<Payout> Payouts
        {
            get
            {
                return payouts;
            }
        }

        public List<Anticipation> Anticipation
        {
            get
            {
                return anticipation;
            }
        }

        /// <summary>
        /// Stays null until a Sounds sheet is read, and GetWinSound needs it loaded.
        /// </summary>
        public List<WinSound> WinSounds { get; set; }


        /// <summary>
        /// The stream is read as a binary .xls workbook. Sheet names must match exactly, including
        /// case, and sheets with any other name are passed over without being read.
        /// </summary>
        public SlotConfig(Stream fileStream)
        {
            // Created before any sheet is read, so SymbolBG is an empty list rather than null when
            // no SymbolBG row is ever parsed.
            symbolBG = new List<string>();

            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                // A do-while because the reader starts on the first sheet; NextResult moves to the
                // next sheet and returns false after the last one.
                do
                {
                    switch (excelReader.Name)
                    {
                        case "Machine":
                            PopulateMachineConfig(excelReader);
                            break;
                        case "Bets":
                            PopulateBets(excelReader);
                            break;
                        case "Symbols":
                            PopulateSymbols(excelReader);
                            break;
                        case "ReelLayout":
                            PopulateReelLayout(excelReader);
                            break;
                        case "PayLines":
                            PopulatePaylines(excelReader);
                            break;
                        case "Rewards":
                            PopulateRewardTable(excelReader);
                            break;
                        case "Anticipation":
                            PopulateAnticipationTable(excelReader);
                            break;
                        case "Sounds":
                            PopulateSoundTable(excelReader);
                            break;
                    }
                }
                while (excelReader.NextResult());
            }
        }

        /// <summary>
        /// After the header, each row becomes one band. Columns 0 and 1 are the lower and upper
        /// bounds of the win-to-bet ratio. Column 2 holds one or more colon-separated sound names,
        /// so "a:b" gives two choices. Rows keep sheet order, which matters because GetWinSound
        /// takes the first band that matches.
        /// </summary>
        private void PopulateSoundTable(IExcelDataReader excelReader)
        {
            WinSounds = new List<WinSound>();

            excelReader.Read(); //Ignore header row

            while (excelReader.Read())
            {
                WinSounds.Add(
                    new WinSound()
                        {
                            MinWin = excelReader.GetDouble(0),
                            MaxWin = excelReader.GetDouble(1),
                            SoundNames = excelReader.GetString(2).Split(':')
                        });
            }
        }

        /// <summary>
        /// Rows with an empty symbol name are skipped. Column 1 must be exactly "Line" or
        /// "Scatter", or the row adds nothing, and column 2 is the symbol count.
        /// </summary>
        private void PopulateAnticipationTable(IExcelDataReader excelReader)
        {
            anticipation = new List<Anticipation>();

            excelReader.Read(); //Ignore header row

            while (excelReader.Read())
            {
                if (!string.IsNullOrEmpty(excelReader.GetString(0)))
                {
                    if (excelReader.GetString(1) == "Line")
                    {
                        anticipation.Add(new LineAnticipation()
                                   {
                                       Symbol = Symbols.Find(s => s.Name == excelReader.GetString(0)),
                                       Count = excelReader.GetInt32(2)
                                   });
                    }
                    else if (excelReader.GetString(1) == "Scatter")
                    {
                        anticipation.Add(new ScatterAnticipation()
                                   {
                                       Symbol = Symbols.Find(s => s.Name == excelReader.GetString(0)),
                                       Count = excelReader.GetInt32(2),
                                   });
                    }
                }
            }
        }

        /// <summary>
        /// Column 1 chooses the payout subclass ("Line", "Scatter" or "IndependantScatter") and is
        /// also stored as Type. Column 2 is the match count, column 3 the reward kind and column 4
        /// the amount. Rows with an empty symbol name or any other type string add nothing.
        /// </summary>
        private void PopulateRewardTable(IExcelDataReader excelReader)
        {
            payouts = new List<Payout>();

            excelReader.Read(); //Ignore header row

            while (excelReader.Read())
            {
                if (!string.IsNullOrEmpty(excelReader.GetString(0)))
                {
                    if (excelReader.GetString(1) == "Line")
                    {
                        payouts.Add(new LinePayout()
                                   {
                                       Symbol = Symbols.Find(s => s.Name == excelReader.GetString(0)),
                                       Type = excelReader.GetString(1),
                                       Count = excelReader.GetInt32(2),
                                       RewardType = excelReader.GetString(3),
                                       Amount = excelReader.GetDouble(4)
                                   });
                    }
                    else if (excelReader.GetString(1) == "Scatter")
                    {
                        payouts.Add(new ScatterPayout()
                                     {
                                         Symbol = Symbols.Find(s => s.Name == excelReader.GetString(0)),
                                         Type = excelReader.GetString(1),
                                         Count = excelReader.GetInt32(2),
                                         RewardType = excelReader.GetString(3),
                                         Amount = excelReader.GetDouble(4)
                                     });
                    }
                    else if (excelReader.GetString(1) == "IndependantScatter")
                    {
                        payouts.Add(new IndependantScatterPayout()
                                    {
                                        Symbol = Symbols.Find(s => s.Name == excelReader.GetString(0)),
                                        Type = excelReader.GetString(1),
                                        Count = excelReader.GetInt32(2),
                                        RewardType = excelReader.GetString(3),
                                        Amount = excelReader.GetDouble(4)
                                    });
                    }
                }
            }
        }

        /// <summary>
        /// No header row is skipped. A row whose column 0 is positive starts a block of
        /// VisibleSymbolsPerReel rows, one per visible row, and only that first row's column 0 is
        /// checked.
        /// </summary>
        private void PopulatePaylines(IExcelDataReader excelReader)
        {
            paylines = new List<Payline>();

            while (excelReader.Read())
            {
                if (excelReader.GetInt32(0) > 0)
                {
                    // The mask is indexed reel first, then visible row. With 5 reels and 3 rows, a
                    // block whose middle row reads 1 1 1 1 1 in columns 1 to 5 sets Mask[j][1] for
                    // every reel, which is a straight middle line.
                    var payline = new Payline(ReelCount, VisibleSymbolsPerReel);

                    for (var i = 0; i < VisibleSymbolsPerReel; i++)
                    {
                        for (var j = 0; j < ReelCount; j++)
                        {
                            if (excelReader.GetInt32(j + 1) > 0)
                            {
                                payline.Mask[j][i] = true;
                            }
                        }

                        // Advances to the block's next row. After the last row this also steps
                        // past the block, and the outer loop's Read then moves once more. So
                        // exactly one spacer row must separate blocks, or the next block's first
                        // row is skipped.
                        excelReader.Read();
                    }

                    paylines.Add(payline);
                }
            }
        }

        /// <summary>
        /// Columns come in triples per reel: base weight, lucky weight, then symbol name. Reel
        /// index 1 therefore reads columns 3, 4 and 5.
        /// </summary>
        private void PopulateReelLayout(IExcelDataReader excelReader)
        {
            layout = new WeightedMachineLayout();

            // Every reel gets a list up front, so layout has ReelCount entries even when a reel's
            // columns are empty.
            for (var i = 0; i < ReelCount; i++)
            {
                layout.Add(new WeightedReelLayout());
            }

            excelReader.Read(); //Ignore header row

            while (excelReader.Read())
            {
                for (var i = 0; i < ReelCount; i++)
                {
                    // A cell counts only when its base weight is positive and its name is not
                    // empty, so shorter reels can leave trailing cells blank.
                    if (excelReader.GetInt32(i*3) > 0 && !string.IsNullOrEmpty(excelReader.GetString(i*3 + 2)))
                    {
                        var baseWeight = excelReader.GetInt32(i*3);
                        var luckyWeight = excelReader.GetInt32(i*3 + 1);
                        var name = excelReader.GetString(i*3 + 2);

                        // Check if this is a subpiece
                        string shiftMethod = null;
                        int subPiecePosition = 0;
                        int totalPieces = 0;
                        // A piece of a multi-stop symbol is written "Name:position:total", with an
                        // optional fourth part for the shift method; "Big:1:3:Down" gives name
                        // Big, piece 1 of 3 and shift "Down". With a colon present, at least three
                        // parts with numeric middle values are required.
                        if (name.Contains(":"))
                        {
                            var split_name = name.Split(':');
                            name = split_name[0];
                            subPiecePosition = Convert.ToInt32(split_name[1]);
                            totalPieces = Convert.ToInt32(split_name[2]);

                            if(split_name.Length > 3)
                            {
                                shiftMethod = split_name[3];
                            }
                        }

                        // Names are matched against the already loaded symbols list; an unknown
                        // name drops the stop, which also lowers that reel's GetTotalStops.
                        var symbol = symbols.Find(s => s.Name == name);

                        if (symbol != null)
                        {
                            layout[i].Add(new WeightedSymbol()
                            {
                                Symbol = symbol,
                                BaseWeight = baseWeight,
                                LuckyWeight = luckyWeight,
                                SubPiecePosition = subPiecePosition,
                                TotalPieces = totalPieces,
                                ShiftType = shiftMethod
                            });
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Columns 0 to 7 are read as text, skipping only the header row.
        /// </summary>
        private void PopulateSymbols(IExcelDataReader excelReader)
        {
            symbols = new List<Symbol>();

            excelReader.Read(); //Ignore header row

            while (excelReader.Read())
            {
                // Column 8 is optional; the multiplier stays 1 unless the sheet has that column
                // and its value is positive.
                double symbolMultiplier = 1;
                if(excelReader.FieldCount > 8 && excelReader.GetDouble(8) > 0)
                {
                    symbolMultiplier = excelReader.GetDouble(8);
                }

                // Column 9 is optional and defaults to 0; unlike the multiplier, any value of zero
                // or more is taken.
                double syncHidden = 0;
                if(excelReader.FieldCount > 9 && excelReader.GetDouble(9) >= 0)
                {
                    syncHidden = excelReader.GetDouble(9);
                }

                var matchAnimation = excelReader.GetString(4);
                string matchAnimationName = null;
                string matchAnimationType = null;
                // Column 4 may be "Name:Type": "Spin:Loop" gives name Spin and type Loop, and any
                // parts after the second are ignored. Without a colon the whole text is the name
                // and the type stays null.
                if(matchAnimation != null && matchAnimation.Contains(":"))
                {
                    var split = matchAnimation.Split(':');
                    matchAnimationName = split[0];
                    matchAnimationType = split[1];
                }
                else
                {
                    matchAnimationName = matchAnimation;
                }

                symbols.Add(new Symbol
                                {
                                    Name = excelReader.GetString(0),
                                    Type = excelReader.GetString(1),
                                    ArtAsset = excelReader.GetString(2),
                                    MatchSound = excelReader.GetString(3),
                                    MatchAnimation = matchAnimationName,
                                    MatchAnimationType = matchAnimationType,
                                    HitSound = excelReader.GetString(5),
                                    AnticipationSound = excelReader.GetString(6),
                                    AnticipationAnimation = excelReader.GetString(7),
                                    Multiplier = symbolMultiplier,
                                    SyncHiddenWeight = syncHidden
                                });
            }
        }

        /// <summary>
        /// Rows with a negative amount in column 0 are skipped, but zero is kept; column 1 is the
        /// minimum player level. Bets keep sheet order here, and GetBetsForLevel sorts its own
        /// copy.
        /// </summary>
        private void PopulateBets(IExcelDataReader excelReader)
        {
            bets = new List<Bet>();

            excelReader.Read(); //Ignore header row

            while (excelReader.Read())
            {
                if (excelReader.GetDouble(0) >= 0)
                {
                    bets.Add(
                        new Bet()
                        {
                            MinLevel = excelReader.GetInt32(1),
                            BetAmount = excelReader.GetDouble(0),
                        });
                }
            }
        }

        /// <summary>
        /// All the configs start with a block of configuration options up top, but there are other
        /// configuration options per config that are located in various places, this can be used in
        /// a derived version of SlotConfig etc to parse this information
        /// </summary>
        /// <param name="excelReader"></param>
        public override void CheckForSpecialConfigEntry(IExcelDataReader excelReader)
        {
            // A Machine row named "SymbolBG" adds background names from column 1 onward, stopping
            // at the first empty cell or the sheet's last column.
            if(excelReader.GetString(0) == "SymbolBG")
            {
                var currentColumn = 1;

                while (currentColumn < excelReader.FieldCount && !string.IsNullOrEmpty(excelReader.GetString(currentColumn)))
                {
                    symbolBG.Add(excelReader.GetString(currentColumn));
                    currentColumn++;
                }
            }
        }

        /// <summary>
        /// Returns a new list of the bets whose MinLevel is at most the given level, in ascending
        /// amount. Bets of 5 (level 1), 1 (level 1) and 10 (level 5) give [1, 5] at level 3.
        /// List.Sort is not stable, so equal amounts may come back in any order.
        /// </summary>
        public List<Bet> GetBetsForLevel(int level)
        {
            List<Bet> allBets = Bets.FindAll(b => b.MinLevel <= level);
            allBets.Sort((a,b) => a.BetAmount.CompareTo(b.BetAmount));
            return allBets;
        }

        /// <summary>
        /// Requires the Symbols sheet to be loaded, since it walks that list.
        /// </summary>
        public void ResetSymbolHitCounts()
        {
            foreach(var symbol in Symbols)
            {
                symbol.ResetHitCount();
            }
        }

        /// <summary>
        /// Uses the first band in sheet order whose range holds win divided by bet, and if none
        /// does, the last band. With bands [0,5) and [5,20), a win of 500 on a bet of 10 is a ratio
        /// of 50, which matches neither, so the last band is used. Each call draws a fresh random
        /// name, and an empty WinSounds list makes the fallback index -1 and throws.
        /// </summary>
        public string GetWinSound(double win, double betAmount)
        {
            WinSound sound = WinSounds.Find(s => s.WithinRange(win, betAmount));
            if( sound != null)
                return sound.SoundName;
            else
                return WinSounds[WinSounds.Count-1].SoundName;
        }
    }
}
