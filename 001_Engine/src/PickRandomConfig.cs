/*
 * Builds a pick-random machine configuration in its constructor from a binary Excel workbook. The
 * "Machine" sheet goes to the inherited PopulateMachineConfig, and the "Results" sheet becomes the
 * list of weighted possible results exposed by PossibleResults.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

using Excel;

namespace Engine {
    public class PickRandomConfig : MachineConfig {
        private List<PickRandomResult> results;

        public List<PickRandomResult> PossibleResults { get { return results; } }

        public string Name { get; set; }
        public int MinimumPicks { get; set; }

        public PickRandomConfig(Stream fileStream) {
            using(IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream)) {
                do {
                    switch(excelReader.Name) {
                        case "Machine":
                            PopulateMachineConfig(excelReader);
                            break;
                        case "Results":
                            PopulateResults(excelReader);
                            break;
                    }
                } while(excelReader.NextResult());
            }
        }

        /// <summary>
        /// Every row after the header becomes one result: resource name in column 0, count in
        /// column 1, scale flag in column 2 and weight in column 3. Rows are read until the sheet
        /// ends.
        /// </summary>
        private void PopulateResults(IExcelDataReader excelReader) {
            results = new List<PickRandomResult>();

            excelReader.Read(); // skip header row

            while(excelReader.Read()) {
                results.Add(new PickRandomResult() {
                    UnscaledWin = new Resource() {
                        Name = excelReader.GetString(0),
                        Count = excelReader.GetDouble(1)
                    },
                    ScaleResult = excelReader.GetBoolean(2),
                    Weight = excelReader.GetFloat(3)
                });
            }
        }
    }

    /// <summary>
    /// One possible outcome of a pick: the resource won before any scaling, whether to scale it,
    /// and its weight.
    /// </summary>
    public class PickRandomResult {
        public Resource UnscaledWin;
        public bool ScaleResult;
        public float Weight;
    }
}
