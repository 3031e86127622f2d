using System;
using System.Collections;
using System.Runtime.InteropServices;
using OfficeUtil;

namespace NTFSDriver {
    public class Driver {
        private Hashtable properties;
        private Hashtable propertiesChangedFlag;
        private Office_File_Property fp;

        /// <summary>
        /// Loads the file's properties.
        /// Throws a generic exception if the file is not found.
        /// </summary>
        public Driver(string filePath) {
            // check if file exists
            if (!System.IO.File.Exists(filePath))
                throw new Exception("File Driver: File not found.");
            try {
                // init object
                fp = new Office_File_Property(filePath, true);
                properties = new System.Collections.Hashtable();
                propertiesChangedFlag = new Hashtable();

                // init properties
                for(int i=0;i<18;i++) {
                    // Spaces in names become underscores, so callers use names like "Last_Author";
                    // Commit turns them back into spaces. A duplicate name makes Add throw, which
                    // is reported below as a read failure.
                    properties.Add(fp.SummaryProperties[i].Name.Replace(" ", "_"),
                        fp.SummaryProperties[i].Value);
                    propertiesChangedFlag.Add(fp.SummaryProperties[i].Name.Replace(" ", "_"),
                        false);
                }
                for(int i=0;i<15;i++) {
                    properties.Add(fp.DocSummaryProperties[i].Name.Replace(" ", "_"),
                        fp.DocSummaryProperties[i].Value);
                    propertiesChangedFlag.Add(fp.DocSummaryProperties[i].Name.Replace(" ", "_"),
                        false);
                }
                // Each loop assumes its collection holds at least that many entries; fewer entries
                // throw and end up in the catch below.
                for(int i=0;i<10;i++) {
                    properties.Add(fp.MediaSummaryProperties[i].Name.Replace(" ", "_"),
                        fp.MediaSummaryProperties[i].Value);
                    propertiesChangedFlag.Add(fp.MediaSummaryProperties[i].Name.Replace(" ", "_"),
                        false);
                }
            }
            catch {
                // Any failure while loading, including a missing entry or a duplicate name, is
                // reported with this one message and the cause is dropped.
                throw new Exception("File Driver: Cannot read NTFS properties");
            }
        }

        /// <summary>
        /// Test initialization property.
        /// </summary>
        public bool isValid {
            get { return true; }
        }

        /// <summary>
        /// Read a property. If the property is not found, or if an error occurs, return value is null.
        /// A property without a value is returned as an empty string.
        /// </summary>
        public string GetProperty(string name) {
            try {
                if (properties.Contains(name)) {
                    object value = properties[name];
                    // A stored value that is not a string makes the cast throw, and the catch
                    // turns that into null.
                    return value != null ? (string)value : "";
                }
                else
                    return null;
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Set a property. If the property is not found, or if an error occurs, return value is false.
        /// </summary>
        public bool SetProperty(string name, string value) {
            try {
                if (properties.Contains(name)) {
                    // A null value may be stored here; GetProperty then returns it as an empty
                    // string.
                    properties[name] = value;
                    propertiesChangedFlag[name] = true;
                    return true;
                }
                else
                    return false;
            }
            catch {
                return false;
            }
        }

        /// <summary>
        /// Commit changes. If an error occurs, return value is false.
        /// </summary>
        public bool Commit() {
            try {
                string key;
                bool allWritten = true;
                // Only the flag table is written during this loop, so the key enumeration of the
                // properties table stays valid.
                for(IEnumerator iterator = properties.Keys.GetEnumerator(); iterator.MoveNext(); )
                {
                    key = (string)iterator.Current;
                    // The flag is cleared only when the write succeeds, so a value that fails to
                    // write is tried again on the next Commit.
                    if (key != null && (bool)propertiesChangedFlag[key])
                    {
                        bool written = fp.SetProperty(key.Replace("_", " "), (string)properties[key]);
                        propertiesChangedFlag[key] = !written;
                        allWritten = allWritten && written;
                    }
                }
                return allWritten;
            }
            catch {
                return false;
            }
        }
    }
}
