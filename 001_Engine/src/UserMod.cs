/*
 * Loads a one-time change to a user's resources from a binary Excel workbook. The "Data" sheet
 * fills this object's own public properties, such as Version and Message, by name. The "Changes"
 * sheet lists resources to overwrite or to add to. TryExecuteMod applies the changes at most once
 * per Version and records that Version in the user's UserModHistory.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using Engine;

using Excel;

namespace Engine {
    public class UserMod {
        public List<Resource> Absolutes { get; set; }
        public List<Resource> Deltas { get; set; }
        public string Message { get; set; }
        public string Version { get; set; }

        public UserMod(Stream fileStream) {
            Absolutes = new List<Resource>();
            Deltas = new List<Resource>();
            using(IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream)) {
                do {
                    switch(excelReader.Name) {
                        case "Data":
                            PopulateData(excelReader);
                            break;
                        case "Changes":
                            PopulateChanges(excelReader);
                            break;
                    }
                } while(excelReader.NextResult());
            }
        }

        /// <summary>
        /// No header row is skipped. Each row's column 0 is matched case-sensitively against public
        /// property names, and column 1 is read with the getter for that property's type. Rows
        /// naming no property, or a property of any other type such as the two lists, are ignored.
        /// A repeated name is overwritten by the later row.
        /// </summary>
        public void PopulateData(IExcelDataReader excelReader) {
            var properties = this.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
            while(excelReader.Read()) {
                foreach(var prop in properties) {
                    if(excelReader.GetString(0) == prop.Name) {
                        if(prop.PropertyType == typeof(string)) {
                            prop.SetValue(this, excelReader.GetString(1), null);
                        } else if(prop.PropertyType == typeof(int)) {
                            prop.SetValue(this, excelReader.GetInt32(1), null);
                        } else if(prop.PropertyType == typeof(float)) {
                            prop.SetValue(this, excelReader.GetFloat(1), null);
                        } else if(prop.PropertyType == typeof(double)) {
                            prop.SetValue(this, excelReader.GetDouble(1), null);
                        } else if(prop.PropertyType == typeof(bool)) {
                            prop.SetValue(this, excelReader.GetBoolean(1), null);
                        }
                    }
                }
            }
        }

        private void PopulateChanges(IExcelDataReader excelReader) {
            // A "Changes" sheet fills Absolutes and Deltas afresh; without one both stay empty.
            Absolutes = new List<Resource>();
            Deltas = new List<Resource>();

            excelReader.Read(); // skip header row

            while(excelReader.Read()) {
                // Column 2 must be exactly "absolute" or "delta"; rows with any other value are
                // dropped.
                string type = excelReader.GetString(2);
                Resource resource = new Resource() {
                    Name = excelReader.GetString(0),
                    Count = excelReader.GetDouble(1)
                };
                if(type == "absolute") {
                    Absolutes.Add(resource);
                } else if(type == "delta") {
                    Deltas.Add(resource);
                }
            }
        }

        // Returns true if mod has been executed
        public bool TryExecuteMod(User user) {
            // A version already in the user's history is not applied again, and nothing changes.
            if(user.UserModHistory.Contains(Version)) {
                return false;
            }

            // Absolutes run before deltas, so a resource in both ends at the absolute value plus
            // the delta. For example, absolute Credits 500 with a delta of 100 gives 600.
            foreach(var a in Absolutes) {
                user.GetResource(a.Name).Count = a.Count;
            }
            foreach(var d in Deltas) {
                user.GetResource(d.Name).Count += d.Count;
            }
            // Recording the version makes any later call for this user return false.
            user.UserModHistory.Add(Version);

            return true;
        }

    }
}
