/*
 * Loads a typed table from comma-separated text into a list of T using reflection. The first line
 * gives each column's type and the second each column's property name. Every later line becomes a
 * new T whose named properties are set from the matching fields. ParseCSVFromResource and
 * ParseCSVFromFile only fetch text and hand it to ParseCSV, which replaces list on each call.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Globalization;

namespace MelmeRa.CSVData {
    /// <summary>
    /// CSVデータベースの例外
    /// </summary>
    public class CSVDatabaseException : Exception {
        //任意のコンストラクタが定義できる
    }

    public class CSVTable<T> where T : new() {
        /// <summary>
        /// list stays null until ParseCSV gets past its header check.
        /// </summary>
        public List<T> list { get; set; }

        /// <summary>
        /// CSVからパースしてマスターとして読み込む
        /// </summary>
        /// <param name="str"> CSVデータの文字列</param>
        public void ParseCSV(string str) {
            using (var sr = new StringReader(str)) {
                string buffer;
                string[] values;
                List<string> types = new List<string>();
                List<string> propertyNames = new List<string>();

                //データ型の読み込み
                buffer = sr.ReadLine();
                // No quoting is supported, so a field that contains a comma splits into two
                // columns.
                values = buffer.Split(',');
                foreach (var str_value in values) {
                    types.Add(str_value);
                }
                //プロパティ名の読み込み
                buffer = sr.ReadLine();
                values = buffer.Split(',');
                foreach (var str_value in values) {
                    propertyNames.Add(str_value);
                }

                if (propertyNames.Count != types.Count) {
                    throw new CSVDatabaseException();
                }

                list = new List<T>();
                Type type = typeof(T);

                while (sr.Peek() > -1) {
                    buffer = sr.ReadLine();
                    values = buffer.Split(',');
                    var element = new T();
                    // Each element is added before its properties are set, so an exception partway
                    // through a row leaves a partly filled element in list.
                    list.Add(element);
                    // A data row with fewer fields than there are types throws
                    // IndexOutOfRangeException; extra fields are ignored.
                    for (int i = 0; i < types.Count; i++) {
                        var prop = type.GetProperty(propertyNames[i]);
                        if (prop == null) {
                            Debug.LogWarning("Not Found Property. name " + propertyNames[i]);
                            continue;
                        }

                        // Example: types int,float,text with names ID,Rate,Name and the row
                        // 3,1.5,abc give ID=3, Rate=1.5f and Name="abc". float is parsed with the
                        // invariant culture, so a dot is always the decimal separator.
                        switch (types[i]) {
                            case "int":
                                prop.SetValue(element, int.Parse(values[i]), null);
                                break;
                            case "bool":
                                prop.SetValue(element, bool.Parse(values[i]), null);
                                break;
                            case "text":
                                prop.SetValue(element, values[i], null);
                                break;
                            case "float":
                                prop.SetValue(element, float.Parse(values[i], CultureInfo.InvariantCulture), null);
                                break;
                            default:
                                // Any other type name assigns the raw string, so the property must
                                // be string-typed or SetValue throws.
                                type.GetProperty(propertyNames[i]).SetValue(element, values[i], null);
                                break;
                        }
                    }
                }
            }
        }
        public void ParseCSVFromResource(string filePath) {
            // Resources.Load returns null for a missing asset, which makes tArch.text throw.
            var tArch = Resources.Load<TextAsset>(filePath);
            ParseCSV(tArch.text);
        }
        public void ParseCSVFromFile(string filePath) {
            using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read)) {
                using (var sr = new StreamReader(fs)) {
                    ParseCSV(sr.ReadToEnd());
                }
            }
        }
    }
}
