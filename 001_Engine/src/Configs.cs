/*
 * Builds game configuration objects from binary Excel workbooks read through ExcelDataReader. Each
 * constructor walks every sheet and passes it to a loader chosen by the sheet's name, so sheets
 * with other names are skipped and their fields stay null. Key-value sheets named Machine are
 * mapped onto public properties by reflection in BaseConfig. Table sheets skip one header row and
 * turn each further row into a record by fixed column positions. BundleConfig also answers lookups
 * for bundles, gifts and cross-promotions, and it keeps promotion click counts and first-view
 * times on the user.
 */
namespace Engine
{
    using Excel;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;

    public class BaseConfig
    {
        /// <summary>
        /// Every row is read, including any header, and its first cell is matched against property
        /// names; the second cell is read with the getter for that property's type. Properties of
        /// other types stay unset, unmatched rows are ignored, and a repeated name keeps the last
        /// row's value.
        /// </summary>
        public void PopulateMachineConfig(IExcelDataReader excelReader)
        {
            // Static public properties are included in the lookup along with instance ones.
            var properties = GetType().GetProperties(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);

            while (excelReader.Read())
            {
                foreach (var property in properties)
                {
                    if (excelReader.GetString(0) == property.Name)
                    {
                        if (property.PropertyType == typeof(string))
                        {
                            property.SetValue(this, excelReader.GetString(1), null);
                        }
                        else if (property.PropertyType == typeof(int))
                        {
                            property.SetValue(this, excelReader.GetInt32(1), null);
                        }
                        else if (property.PropertyType == typeof(float))
                        {
                            property.SetValue(this, excelReader.GetFloat(1), null);
                        }
                        else if (property.PropertyType == typeof(double))
                        {
                            property.SetValue(this, excelReader.GetDouble(1), null);
                        }
                        else if (property.PropertyType == typeof(bool))
                        {
                            property.SetValue(this, excelReader.GetBoolean(1), null);
                        }
                    }
                }

                // Runs once per row after the reflection pass, so subclasses can handle rows whose
                // keys do not map to a property.
                CheckForSpecialConfigEntry(excelReader);
            }
        }

        public virtual void CheckForSpecialConfigEntry(IExcelDataReader excelReader)
        {
        }
    }

    public class MachineConfig : BaseConfig
    {
        /// <summary>
        /// Scans every sheet for the first row keyed MachineType and returns its second cell, or
        /// null when no sheet has one. This lets a caller choose which config type to build before
        /// the full load.
        /// </summary>
        public static string PeekType(Stream fileStream)
        {
            using (var reader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    while (reader.Read())
                    {
                        if (reader.GetString(0) == "MachineType")
                        {
                            return reader.GetString(1);
                        }
                    }
                }
                while (reader.NextResult());
                return null;
            }
        }
    }

    public class BundleConfig
    {
        public List<BundleDescription> Bundles { get; set; }
        public Dictionary<string, int> ExperimentOverrides { get; set; }
        public Dictionary<string, Resource> Gifts { get; set; }
        public List<CrossPromotion> CrossPromoIOS { get; set; }
        public List<CrossPromotion> CrossPromoAndroid { get; set; }
        public List<AdThrottle> AdThrottles { get; set; }
        public List<AdPlacement> AdPlacements { get; set; }
        /// <summary>
        /// Leaves every collection null; only the stream constructor fills them.
        /// </summary>
        public BundleConfig()
        {

        }

        /// <summary>
        /// Sheets are matched by exact name, so a workbook without a given sheet leaves that
        /// collection null, and the lookups that use it need it loaded.
        /// </summary>
        public BundleConfig(Stream fileStream)
        {
            using (var reader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    switch (reader.Name)
                    {
                        case "Bundles":
                            PopulateBundles(reader);
                            break;
                        case "Experiments":
                            PopulateExperimentOverrides(reader);
                            break;
                        case "Gifts":
                            PopulateGifts(reader);
                            break;
                        case "CrossPromoteIOS":
                            PopulateCrossPromote(reader, true);
                            break;
                        case "CrossPromoteAndroid":
                            PopulateCrossPromote(reader, false);
                            break;
                        case "AdThrottles":
                            PopulateAdThrottles(reader);
                            break;
                        case "AdPlacements":
                            PopulateAdPlacements(reader);
                            break;
                    }
                }
                while (reader.NextResult());
            }
        }

        void PopulateAdPlacements(IExcelDataReader excelReader)
        {
            AdPlacements = new List<AdPlacement>();

            // The first row is treated as a header and discarded; every table loader below follows
            // the same pattern.
            excelReader.Read();

            while (excelReader.Read())
            {
                List<string> networks = new List<string>();
                // Columns from index 7 to the last one list network names, and blank cells are
                // skipped, so rows may list different numbers of networks.
                for (int i = 7; i < excelReader.FieldCount; i++)
                {
                    if (!string.IsNullOrEmpty(excelReader.GetString(i)))
                    {
                        networks.Add(excelReader.GetString(i));
                    }
                }

                // Columns 0 to 6 give the name, four flags, the group and the sale-check string.
                AdPlacement p = new AdPlacement
                {
                    Name = excelReader.GetString(0),
                    ShowToPayers = excelReader.GetBoolean(1),
                    UseNetworkThrottle = excelReader.GetBoolean(2),
                    IsActive = excelReader.GetBoolean(3),
                    IsSale = excelReader.GetBoolean(4),
                    Group = excelReader.GetString(5),
                    SaleCheck = excelReader.GetString(6),
                    Networks = networks
                };

                AdPlacements.Add(p);
            }
        }

        /// <summary>
        /// One throttle per row after the header, with its time read as an integer from the second
        /// column.
        /// </summary>
        void PopulateAdThrottles(IExcelDataReader excelReader)
        {
            AdThrottles = new List<AdThrottle>();

            excelReader.Read();

            while (excelReader.Read())
            {
                AdThrottle t = new AdThrottle
                {
                    Name = excelReader.GetString(0),
                    ThrottleTime = excelReader.GetInt32(1),
                };

                AdThrottles.Add(t);
            }
        }

        void PopulateCrossPromote(IExcelDataReader excelReader, bool iOS)
        {
            // The list is built locally and then assigned to the iOS or Android field by the flag,
            // so one loader serves both sheets.
            List<CrossPromotion> ret = new List<CrossPromotion>();

            excelReader.Read();

            // Columns 0 to 6 map in order to ID, placement, image link, target link, priority,
            // click limit and time limit in minutes.
            while (excelReader.Read())
            {
                CrossPromotion c = new CrossPromotion
                {
                    ID = excelReader.GetString(0),
                    Placement = excelReader.GetString(1),
                    ImageURL = excelReader.GetString(2),
                    LinkURL = excelReader.GetString(3),
                    Priority = excelReader.GetInt32(4),
                    ClickLimit = excelReader.GetInt32(5),
                    TimeLimit = excelReader.GetInt32(6)
                };

                ret.Add(c);
            }

            if (iOS)
            {
                CrossPromoIOS = ret;
            }
            else
            {
                CrossPromoAndroid = ret;
            }
        }

        /// <summary>
        /// Requires the list for the requested platform to have been loaded from its sheet.
        /// </summary>
        public CrossPromotion GetCrossPromotion(User user, string Placement, bool iOS)
        {
            List<CrossPromotion> list;
            if (iOS)
            {
                list = CrossPromoIOS;
            }
            else
            {
                list = CrossPromoAndroid;
                UnityEngine.Debug.Log("Android promo " + list.Count);
            }

            // A promotion qualifies when it matches the placement, its click count is under
            // ClickLimit, and it was either never viewed or first viewed less than TimeLimit
            // minutes ago. With TimeLimit 60, a first view 30 minutes ago still qualifies and one
            // 90 minutes ago does not.
            var valid = list.FindAll(p => p.Placement == Placement && user.GetResource("PromoClick_" + p.ID).Count < p.ClickLimit && (!user.GetDate("PromoView_" + p.ID).HasValue || DateTime.UtcNow - user.GetDate("PromoView_" + p.ID).Value < TimeSpan.FromMinutes(p.TimeLimit)));
            // The ascending sort puts the lowest Priority value first; List.Sort is not stable, so
            // equal priorities come back in no fixed order.
            valid.Sort((a, b) => a.Priority.CompareTo(b.Priority));

            if (valid.Count > 0)
                return valid[0];
            else
                return null;
        }

        public void RegisterCrossPromoClick(User user, CrossPromotion promo)
        {
            // Each click raises the counter that GetCrossPromotion compares against ClickLimit.
            user.GetResource("PromoClick_" + promo.ID).Count += 1;
        }

        public void RegisterCrossPromoFirstView(User user, CrossPromotion promo)
        {
            // Only the first view is stored, so the TimeLimit window is measured from it and later
            // views do not extend it.
            if (!user.GetDate("PromoView_" + promo.ID).HasValue)
                user.SetDate("PromoView_" + promo.ID, DateTime.UtcNow);
        }

        void PopulateExperimentOverrides(IExcelDataReader excelReader)
        {
            ExperimentOverrides = new Dictionary<string, int>();
            excelReader.Read();

            while (excelReader.Read())
            {
                var name = excelReader.GetString(0);
                var variation = excelReader.GetInt32(1);
                // Indexer assignment lets a repeated experiment name overwrite the earlier row
                // instead of throwing.
                ExperimentOverrides[name] = variation;
            }
        }

        void PopulateGifts(IExcelDataReader excelReader)
        {
            Gifts = new Dictionary<string, Resource>();
            excelReader.Read();

            while (excelReader.Read())
            {
                var ID = excelReader.GetString(0);
                var name = excelReader.GetString(1);
                var val = excelReader.GetDouble(2);

                // Gift amounts are read as doubles, and a repeated ID keeps the last row.
                Gifts[ID] = new Resource { Name = name, Count = val };
            }
        }

        public Resource GetGift(string ID)
        {
            if (Gifts.ContainsKey(ID))
            {
                return Gifts[ID];
            }
            else
            {
                // Unknown IDs fall back to the entry keyed Default, which must exist or the
                // dictionary indexer throws KeyNotFoundException.
                return Gifts["Default"];
            }
        }

        void PopulateBundles(IExcelDataReader excelReader)
        {
            Bundles = new List<BundleDescription>();
            excelReader.Read();

            while (excelReader.Read())
            {
                // Columns 0 to 6 in order: name, base link, file name, version, preload level,
                // level and load type.
                BundleDescription desc = new BundleDescription
                {
                    Name = excelReader.GetString(0),
                    BaseURL = excelReader.GetString(1),
                    FileName = excelReader.GetString(2),
                    Version = excelReader.GetInt32(3),
                    PreloadLevel = excelReader.GetInt32(4),
                    Level = excelReader.GetInt32(5),
                    LoadType = excelReader.GetString(6)
                };

                Bundles.Add(desc);
            }
        }

        public BundleDescription GetBundle(string Name)
        {
            // Returns null when no bundle has the name; with duplicate names the first row wins.
            return Bundles.Find(b => b.Name == Name);
        }
    }

    public class BundleDescription
    {
        public string Name { get; set; }
        public string BaseURL { get; set; }
        public string FileName { get; set; }
        public int Version { get; set; }
        public int PreloadLevel { get; set; }
        public int Level { get; set; }
        public string LoadType { get; set; }
        public string GetURL(string platformFolder, string versionFolder)
        {
            // Plain concatenation with no separators added, so each part must carry its own
            // slashes: base a/, version v3/, platform ios/ and file f give a/v3/ios/f.
            return (BaseURL + versionFolder + platformFolder + FileName);
        }
    }

    public class WheelConfig : MachineConfig
    {
        List<WheelSteps> possibleSteps;
        List<WheelPosition> positions;

        public List<WheelSteps> PossibleSteps { get { return possibleSteps; } }
        public List<WheelPosition> Positions { get { return positions; } }
        public string Name { get; set; }
        public int SpinMax { get; set; }

        /// <summary>
        /// Machine rows fill Name and SpinMax through the reflection loader, while Steps and
        /// Positions become the weighted step and reward tables.
        /// </summary>
        public WheelConfig(Stream fileStream)
        {
            using (var reader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    switch (reader.Name)
                    {
                        case "Machine":
                            PopulateMachineConfig(reader);
                            break;
                        case "Steps":
                            PopulateSteps(reader);
                            break;
                        case "Positions":
                            PopulatePositions(reader);
                            break;
                    }
                }
                while (reader.NextResult());
            }
        }

        private void PopulateSteps(IExcelDataReader excelReader)
        {
            possibleSteps = new List<WheelSteps>();
            excelReader.Read();

            while (excelReader.Read())
            {
                // Rows with zero or negative weight are dropped, so only positive weights reach
                // the list.
                if (excelReader.GetFloat(1) > 0f)
                {
                    WheelSteps step = new WheelSteps
                    {
                        Steps = excelReader.GetInt32(0),
                        Weight = excelReader.GetFloat(1)
                    };

                    possibleSteps.Add(step);
                }
            }
        }
        private void PopulatePositions(IExcelDataReader excelReader)
        {
            positions = new List<WheelPosition>();
            excelReader.Read();

            while (excelReader.Read())
            {
                // Positions whose reward is zero or less are left out of the list.
                if (excelReader.GetDouble(1) > 0)
                {
                    WheelPosition pos = new WheelPosition
                    {
                        Position = excelReader.GetInt32(0),
                        Reward = excelReader.GetDouble(1)
                    };

                    positions.Add(pos);
                }
            }
        }
    }

    /// <summary>
    /// One Steps row: a step count and its positive weight.
    /// </summary>
    public class WheelSteps
    {
        public int Steps;
        public float Weight;
    }

    /// <summary>
    /// One Positions row: a wheel index and its positive reward.
    /// </summary>
    public class WheelPosition
    {
        public int Position;
        public double Reward;
    }

    /// <summary>
    /// Name comes from the Machine sheet, and a Results table gives step, reward and weight.
    /// </summary>
    public class HiLoConfig : MachineConfig
    {
        List<HiLoResult> results;

        public List<HiLoResult> PossibleResults { get { return results; } }
        public string Name { get; set; }

        public HiLoConfig(Stream fileStream)
        {
            using (var reader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    switch (reader.Name)
                    {
                        case "Machine":
                            PopulateMachineConfig(reader);
                            break;
                        case "Results":
                            PopulateResults(reader);
                            break;
                    }
                }
                while (reader.NextResult());
            }
        }

        private void PopulateResults(IExcelDataReader excelReader)
        {
            results = new List<HiLoResult>();
            excelReader.Read();

            while (excelReader.Read())
            {
                // This table keeps rows whose reward is zero and drops only negative rewards;
                // weight is not filtered here.
                if (excelReader.GetDouble(1) >= 0)
                {
                    HiLoResult hiLo = new HiLoResult
                    {
                        Step = excelReader.GetInt32(0),
                        Reward = excelReader.GetDouble(1),
                        Weight = excelReader.GetFloat(2)
                    };
                    results.Add(hiLo);
                }
            }
        }
    }

    public class HiLoResult
    {
        public int Step;
        public double Reward;
        public float Weight;
    }

    /// <summary>
    /// Name and NumPicks come from the Machine sheet, and Results rows are reward ranges with
    /// weights.
    /// </summary>
    public class DealNoDealConfig : MachineConfig
    {
        List<DealNoDealResult> results;

        public List<DealNoDealResult> PossibleResults { get { return results; } }
        public string Name { get; set; }
        public int NumPicks { get; set; }

        public DealNoDealConfig(Stream fileStream)
        {
            using (var reader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    switch (reader.Name)
                    {
                        case "Machine":
                            PopulateMachineConfig(reader);
                            break;
                        case "Results":
                            PopulateResults(reader);
                            break;
                    }
                }
                while (reader.NextResult());
            }
        }

        private void PopulateResults(IExcelDataReader excelReader)
        {
            results = new List<DealNoDealResult>();
            excelReader.Read();

            while (excelReader.Read())
            {
                // Only rows with a positive weight in the third column are kept.
                if (excelReader.GetFloat(2) > 0)
                {
                    DealNoDealResult dnd = new DealNoDealResult
                    {
                        RangeMin = excelReader.GetDouble(0),
                        RangeMax = excelReader.GetDouble(1),
                        Weight = excelReader.GetFloat(2)
                    };
                    results.Add(dnd);
                }
            }
        }
    }

    /// <summary>
    /// A reward range and its weight from one Results row.
    /// </summary>
    public class DealNoDealResult
    {
        public double RangeMin;
        public double RangeMax;
        public float Weight;
    }

    /// <summary>
    /// MinimumPicks comes from the Machine sheet, and Results rows hold a win resource, a graphic
    /// name and a weight.
    /// </summary>
    public class FindPairConfig : MachineConfig
    {
        List<FindPairResult> results;

        public List<FindPairResult> PossibleResults { get { return results; } }
        public string Name { get; set; }
        public int MinimumPicks { get; set; }

        public FindPairConfig(Stream fileStream)
        {
            using (var reader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    switch (reader.Name)
                    {
                        case "Machine":
                            PopulateMachineConfig(reader);
                            break;
                        case "Results":
                            PopulateResults(reader);
                            break;
                    }
                }
                while (reader.NextResult());
            }
        }

        private void PopulateResults(IExcelDataReader excelReader)
        {
            results = new List<FindPairResult>();
            excelReader.Read();

            while (excelReader.Read())
            {
                if (excelReader.GetFloat(3) > 0)
                {
                    FindPairResult pair = new FindPairResult
                    {
                        UnscaledWin = new Resource { Name = excelReader.GetString(0), Count = excelReader.GetDouble(1) },
                        Graphic = excelReader.GetString(2),
                        Weight = excelReader.GetFloat(3)
                    };
                    results.Add(pair);
                }
            }
        }
    }

    /// <summary>
    /// Pairs an unscaled reward with the graphic name and the selection weight read from one
    /// Results row.
    /// </summary>
    public class FindPairResult
    {
        public Resource UnscaledWin;
        public string Graphic;
        public float Weight;
    }
}
