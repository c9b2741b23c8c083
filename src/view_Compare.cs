/*
 * Works out what changed in one area between two stored reports whose JSON rows sit in the shared
 * strOriginal and strCompare tables. getDifference returns readable deleted, added and changed
 * lines for the Details PDF, and getDifferenceCount runs the same matching but returns only three
 * counts for the result tiles. Both drop items that are equal as JSON on both sides, pair the
 * leftovers by a key field, compare each pair property by property and run a nested set difference
 * on member lists. Both rewrite row z in place, so a later call on the same row sees the changed
 * text; writeLog appends failures to a fixed log file.
 */
using ObjectsComparer;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;

namespace Office365Checker
{
    public partial class view_Compare
    {
        /// <summary>
        /// Gate for the two SelectionChanged handlers in view_Compare.xaml.cs, which act only while
        /// it is 0. cmd2_click sets 1 before it clears both lists, so the selection events raised
        /// by the clearing do nothing, and sets 2 once the result tiles are shown. It never returns
        /// to 0 on this instance; the Close command builds a new view, which starts at 0 again.
        /// </summary>
        int clearStacks = 0;
        /// <summary>
        /// One row per data row of the report picked on the left, filled by cmd2_click in key and
        /// subkey order: column 0 holds the area's objectType, 1 its JSON text, 2 the display name
        /// in German or English, and 3 the picture file name. Rows are paired with strCompare by
        /// index, so row j of both tables describes the same area only when both reports hold the
        /// same set of areas. A report with more than 55 rows makes cmd2_click throw
        /// IndexOutOfRangeException; rows that are never filled stay null.
        /// </summary>
        string[,] strOriginal = new string[55, 4];
        /// <summary>
        /// Same four-column layout as strOriginal, filled from the report picked in the right-hand
        /// list.
        /// </summary>
        string[,] strCompare = new string[55, 4];
        /// <summary>
        /// GUID of the report picked in the left list, set when cmd2_click starts; strReportCompare
        /// holds the one picked on the right.
        /// </summary>
        string strReportOriginal;
        string strReportCompare;
        /// <summary>
        /// RunDate text of the tile picked in each list, set by the two selection handlers.
        /// cmd2_click and details_click parse both to find the earlier report and pass the result
        /// on as the order argument.
        /// </summary>
        string strOriginalDate;
        string strCompareDate;
        private string compareObjects(List<Newtonsoft.Json.Linq.JObject> original, Newtonsoft.Json.Linq.JObject compare, Type type)
        {
            return "";
        }
        /// <summary>
        /// Returns the report lines for row z. With order 0 temp1 reads strOriginal and temp2 reads
        /// strCompare; order 1 swaps them, and the callers pass 1 when the original's date is the
        /// later one, so temp1 holds the earlier report. The result lists each leftover temp1 item
        /// as deleted, each leftover temp2 item as added and then each change entry, every line
        /// starting with a newline and a localized label.
        /// </summary>
        private List<String> getDifference(int z, int order)
        {
            Newtonsoft.Json.Linq.JArray temp1;
            Newtonsoft.Json.Linq.JArray temp2;

            List<String> myList = new List<String>();
            // Turns every '§' into a single quote and every '€' into a double quote on both sides
            // before parsing; the rows keep the changed text. A null row throws here, before the
            // try below, so that exception reaches the caller instead of becoming an error line.
            strOriginal[z, 1] = strOriginal[z, 1].Replace('§', '\'');
            strOriginal[z, 1] = strOriginal[z, 1].Replace('€', '"');
            strCompare[z, 1] = strCompare[z, 1].Replace('§', '\'');
            strCompare[z, 1] = strCompare[z, 1].Replace('€', '"');
            // These five areas hold one JSON object, not an array. Wrapping it in brackets lets
            // the array code below parse it. Unlike the replacements above, the wrap is not
            // idempotent: a second call on the same row wraps it again, e.g. "{..}" becomes
            // "[[{..}]]".
            if (strOriginal[z, 0] == "AAD_Info" || strOriginal[z, 0] == "Ex_Info" || strOriginal[z, 0] == "Org_Info" || strOriginal[z, 0] == "Org_Location" || strOriginal[z, 0] == "SC_Adminlogging")
            {
                strOriginal[z, 1] = "[" + strOriginal[z, 1] + "]";
                strCompare[z, 1] = "[" + strCompare[z, 1] + "]";
            }
            // Everything from parsing to output sits in one try, so a parse error, a failed cast
            // or a missing key field anywhere in the area yields only the single error line from
            // the catch; myList is filled only at the end, so no partial lines survive.
            try
            {

                if (order == 0)
                {
                    // The cast needs the text to be a JSON array at its top level; an object or a
                    // plain value there makes the cast throw InvalidCastException, which ends in
                    // the catch with the area's error line.
                    temp1 = (Newtonsoft.Json.Linq.JArray)Newtonsoft.Json.JsonConvert.DeserializeObject(strOriginal[z, 1]);
                    temp2 = (Newtonsoft.Json.Linq.JArray)Newtonsoft.Json.JsonConvert.DeserializeObject(strCompare[z, 1]);
                }
                else
                {
                    temp1 = (Newtonsoft.Json.Linq.JArray)Newtonsoft.Json.JsonConvert.DeserializeObject(strCompare[z, 1]);
                    temp2 = (Newtonsoft.Json.Linq.JArray)Newtonsoft.Json.JsonConvert.DeserializeObject(strOriginal[z, 1]);
                }
                // Starting sizes. The loop below resets them each time a match is removed, so
                // a drop in Count() shows that the current item found an equal item on the other
                // side.
                int temp1Count = temp1.Count();
                int temp2Count = temp2.Count();
                // Original is smaller than new
                if (temp1.Count() <= temp2.Count())
                {
                    // Walks the smaller array and, for each item, removes every JSON-equal item
                    // from the larger one; the branch only decides which side is walked. Example:
                    // temp1 [A, B] against temp2 [B, C, D]. A finds nothing; B removes B from
                    // temp2, its count drops from 3 to 2, so B also leaves temp1. Result: temp1
                    // [A] is left to be listed as deleted, and temp2 [C, D] goes on to keyed
                    // matching.
                    for (int i = 0; i < temp1.Count(); i++)
                    {
                        Newtonsoft.Json.Linq.JToken jt = temp1[i];
                        Newtonsoft.Json.Linq.JTokenEqualityComparer comparer = new Newtonsoft.Json.Linq.JTokenEqualityComparer();
                        // ToList() takes a snapshot of the matches before any removal. Every equal
                        // copy leaves the larger side at once, while only one copy leaves the
                        // walked side: temp1 [A, A] against temp2 [A, B] ends as temp1 [A] and
                        // temp2 [B], so the second A is reported as deleted, while temp1 [A]
                        // against temp2 [A, A] leaves both sides empty.
                        temp2.Where(e => comparer.Equals(e, jt)).ToList().ForEach(e => e.Remove());
                        // A shrink shows that at least one equal item was found on the other side,
                        // so the current item is removed as well. temp2Count then takes the new count, so
                        // the next item is removed only when it finds a match of its own.
                        if (temp2.Count() < temp2Count)
                        {
                            temp1.Remove(jt);
                            temp2Count = temp2.Count();
                            // Removing jt shifts the later items down one slot, so the index steps
                            // back and the next pass reads the item that now sits at i instead of
                            // skipping it.
                            i--;
                        }
                    }

                }
                else
                {
                    // Mirror of the loop above for when temp1 is the larger side: temp2 is walked,
                    // equal items are removed from temp1, and temp1Count is the reference count
                    // that is reset after each match.
                    for (int i = 0; i < temp2.Count(); i++)
                    {
                        Newtonsoft.Json.Linq.JToken jt = temp2[i];
                        Newtonsoft.Json.Linq.JTokenEqualityComparer comparer = new Newtonsoft.Json.Linq.JTokenEqualityComparer();
                        temp1.Where(e => comparer.Equals(e, jt)).ToList().ForEach(e => e.Remove());
                        if (temp1.Count() < temp1Count)
                        {
                            temp2.Remove(jt);
                            temp1Count = temp1.Count();
                            i--;
                        }
                    }
                }




                // Main
                List<string> deepDifference = new List<string>();
                // Collect the paired items of each side during the keyed pass. They are removed
                // from temp1 and temp2 only after the pass, so the arrays stay unchanged while
                // foreach walks them, and a paired item ends up neither deleted nor added.
                List<Newtonsoft.Json.Linq.JToken> previous = new List<Newtonsoft.Json.Linq.JToken>();
                List<Newtonsoft.Json.Linq.JToken> next = new List<Newtonsoft.Json.Linq.JToken>();

                // List areas go through keyed matching; the five single-object areas use the
                // field-by-field branch below.
                if (strOriginal[z, 0] != "AAD_Info" && strOriginal[z, 0] != "Ex_Info" && strOriginal[z, 0] != "Org_Info" && strOriginal[z, 0] != "Org_Location" && strOriginal[z, 0] != "SC_Adminlogging")
                {

                    // At most one of the two keyed passes runs, because the counts do not change
                    // between the two tests and the tests exclude each other. This one walks temp1
                    // when it has at most as many leftovers as temp2 and at least one. When the
                    // smaller side is empty, no pass runs and every leftover on the other side is
                    // listed as added or deleted.
                    if (temp1.Count() <= temp2.Count() && temp1.Count() > 0)
                    {
                        foreach (var item in temp1)
                        {
                            IEnumerable<Newtonsoft.Json.Linq.JToken> results;
                            // Picks one key field from the walked item, tried in this order: name,
                            // displayName, displayname, exoDisplayName, product, Name, and
                            // identity when none of the others exists. The other side is searched
                            // on that same field by ordinal string equality, so an item there that
                            // lacks the field never matches. An item without any of these fields,
                            // identity included, makes item["identity"].ToString() throw once
                            // results is counted, and the catch turns the whole area into its
                            // error line.
                            if (item["name"] != null)
                            {
                                // Each Where is lazy; it runs when results.Count() is evaluated
                                // and again for each later FirstOrDefault() call on results.
                                results = temp2.Where(obj => obj.Value<string>("name") == item["name"].ToString());
                            }
                            else if (item["displayName"] != null)
                            {
                                results = temp2.Where(obj => obj.Value<string>("displayName") == item["displayName"].ToString());
                            }
                            else if (item["displayname"] != null)
                            {
                                results = temp2.Where(obj => obj.Value<string>("displayname") == item["displayname"].ToString());
                            }
                            else if (item["exoDisplayName"] != null)
                            {
                                results = temp2.Where(obj => obj.Value<string>("exoDisplayName") == item["exoDisplayName"].ToString());
                            }
                            else if (item["product"] != null)
                            {
                                results = temp2.Where(obj => obj.Value<string>("product") == item["product"].ToString());
                            }
                            else if (item["Name"] != null)
                            {
                                results = temp2.Where(obj => obj.Value<string>("Name") == item["Name"].ToString());
                            }
                            else
                            {
                                results = temp2.Where(obj => obj.Value<string>("identity") == item["identity"].ToString());

                            }
                            // An item with no partner stays in temp1 and is listed as deleted at
                            // the end. With several partners only the first one is paired, and the
                            // others stay on their side as added items.
                            if (results.Count() == 0) { results = null; }
                            if (results != null)
                            {
                                // Properties are compared by position, not by key. This assumes
                                // both objects list their properties in the same order; only the
                                // positions that both items have are compared.
                                List<Newtonsoft.Json.Linq.JToken> temp1Item = item.ToList();
                                List<Newtonsoft.Json.Linq.JToken> temp2Item = results.FirstOrDefault().ToList();
                                for (int k = 0; k < Math.Min(temp1Item.Count(), temp2Item.Count()); k++)
                                {
                                    // A property whose JSON text contains members followed by a
                                    // quote anywhere, such as a property named members, is treated
                                    // as a list. Its value on both sides is parsed as an array,
                                    // the same set difference as above runs on the two lists, and
                                    // each leftover member becomes its own entry. A value there
                                    // that is not an array makes JArray.Parse throw into the
                                    // catch.
                                    if (temp1Item[k].ToString().Contains("members\""))
                                    {
                                        var tempArray1 = Newtonsoft.Json.Linq.JArray.Parse(temp1Item[k].First().ToString());
                                        var tempArray2 = Newtonsoft.Json.Linq.JArray.Parse(temp2Item[k].First().ToString());

                                        // Reference counts for the member set difference, reset
                                        // after each match exactly as in the outer loop.
                                        int tempArray1Count = tempArray1.Count();
                                        int tempArray2Count = tempArray2.Count();

                                        if (tempArray1.Count() <= tempArray2.Count())
                                        {
                                            for (int i = 0; i < tempArray1.Count(); i++)
                                            {
                                                Newtonsoft.Json.Linq.JToken jt = tempArray1[i];
                                                Newtonsoft.Json.Linq.JTokenEqualityComparer comparer = new Newtonsoft.Json.Linq.JTokenEqualityComparer();
                                                tempArray2.Where(e => comparer.Equals(e, jt)).ToList().ForEach(e => e.Remove());
                                                if (tempArray2.Count() < tempArray2Count)
                                                {
                                                    tempArray1.Remove(jt);
                                                    tempArray2Count = tempArray2.Count();
                                                    i--;
                                                }
                                            }

                                        }
                                        else
                                        {
                                            for (int i = 0; i < tempArray2.Count(); i++)
                                            {
                                                Newtonsoft.Json.Linq.JToken jt = tempArray2[i];
                                                Newtonsoft.Json.Linq.JTokenEqualityComparer comparer = new Newtonsoft.Json.Linq.JTokenEqualityComparer();
                                                tempArray1.Where(e => comparer.Equals(e, jt)).ToList().ForEach(e => e.Remove());
                                                if (tempArray1.Count() < tempArray1Count)
                                                {
                                                    tempArray2.Remove(jt);
                                                    tempArray1Count = tempArray1.Count();
                                                    i--;
                                                }
                                            }
                                        }


                                        // Each entry is labelled with item.First().ToString(), the
                                        // walked item's first property as JSON text, for example
                                        // "name": "Sales", followed by one member on the following
                                        // lines.
                                        foreach (var token in tempArray1)
                                        {
                                            deepDifference.Add(item.First().ToString() + " => " + Environment.NewLine + Office365Checker.Properties.Language.str_Deleted + ": " + Environment.NewLine + token.ToString());
                                        }
                                        foreach (var token in tempArray2)
                                        {
                                            deepDifference.Add(item.First().ToString() + " => " + Environment.NewLine + Office365Checker.Properties.Language.str_Added + ": " + Environment.NewLine + token.ToString());
                                        }
                                        // continue skips the plain text comparison, so a member
                                        // list never also appears as one changed property.
                                        continue;
                                    }


                                    // A position counts as changed when the JSON text of the two
                                    // properties differs, and that text includes the key, so a
                                    // different key at the same position is also reported as a
                                    // change with both full texts.
                                    if (temp1Item[k].ToString() != temp2Item[k].ToString())
                                    {
                                        deepDifference.Add(item.First().ToString() + " => " + Environment.NewLine + Office365Checker.Properties.Language.str_old + ": " + temp1Item[k].ToString() + Environment.NewLine + Office365Checker.Properties.Language.str_new + ": " + Environment.NewLine + temp2Item[k].ToString() + Environment.NewLine);
                                    }
                                }
                                // Recorded whether or not any position differed, so an unchanged
                                // pair is kept out of the deleted and added lists as well.
                                previous.Add(item);
                                // FirstOrDefault() runs the lazy query again, against a temp2 that
                                // has not changed since the search, so the partner recorded here
                                // is the same one that was compared.
                                next.Add(results.FirstOrDefault());

                            }

                        }
                    }



                    // Other Way round
                    if (temp2.Count() < temp1.Count() && temp2.Count() > 0)
                    {
                        // Mirror pass that walks temp2 when it has fewer leftovers than temp1 and
                        // searches temp1 with the same key order. Because item now comes from
                        // temp2, old and new are swapped in the entry texts, and the pair goes
                        // into next and previous the other way round.
                        foreach (var item in temp2)
                        {
                            IEnumerable<Newtonsoft.Json.Linq.JToken> results;
                            if (item["name"] != null)
                            {
                                results = temp1.Where(obj => obj.Value<string>("name") == item["name"].ToString());
                            }
                            else if (item["displayName"] != null)
                            {
                                results = temp1.Where(obj => obj.Value<string>("displayName") == item["displayName"].ToString());
                            }
                            else if (item["displayname"] != null)
                            {
                                results = temp1.Where(obj => obj.Value<string>("displayname") == item["displayname"].ToString());
                            }
                            else if (item["exoDisplayName"] != null)
                            {
                                results = temp1.Where(obj => obj.Value<string>("exoDisplayName") == item["exoDisplayName"].ToString());
                            }
                            else if (item["product"] != null)
                            {
                                results = temp1.Where(obj => obj.Value<string>("product") == item["product"].ToString());
                            }
                            else if (item["Name"] != null)
                            {
                                results = temp1.Where(obj => obj.Value<string>("Name") == item["Name"].ToString());
                            }
                            else
                            {
                                results = temp1.Where(obj => obj.Value<string>("identity") == item["identity"].ToString());

                            }
                            // As in the first pass, an item without a partner stays in temp2 and
                            // is listed as added at the end.
                            if (results.Count() == 0) { results = null; }
                            if (results != null)
                            {
                                List<Newtonsoft.Json.Linq.JToken> temp1Item = item.ToList();
                                List<Newtonsoft.Json.Linq.JToken> temp2Item = results.FirstOrDefault().ToList();
                                // temp1Item is the newer item and temp2Item the older one; only
                                // the positions that both have are compared.
                                for (int k = 0; k < Math.Min(temp1Item.Count(), temp2Item.Count()); k++)
                                {

                                    if (temp1Item[k].ToString().Contains("members\""))
                                    {


                                        // Same member handling as in the first pass, but
                                        // tempArray1 now holds the members of the temp2 item. Its
                                        // leftovers are therefore labelled added and tempArray2's
                                        // leftovers deleted, and these entries put the member on
                                        // the same line as the label.
                                        var tempArray1 = Newtonsoft.Json.Linq.JArray.Parse(temp1Item[k].First().ToString());
                                        var tempArray2 = Newtonsoft.Json.Linq.JArray.Parse(temp2Item[k].First().ToString());

                                        int tempArray1Count = tempArray1.Count();
                                        int tempArray2Count = tempArray2.Count();

                                        // tempArray2Count was just set to tempArray2.Count(), so this test is
                                        // always true and only the first branch runs.
                                        if (tempArray2.Count() <= tempArray2Count)
                                        {
                                            for (int i = 0; i < tempArray1.Count(); i++)
                                            {
                                                Newtonsoft.Json.Linq.JToken jt = tempArray1[i];
                                                Newtonsoft.Json.Linq.JTokenEqualityComparer comparer = new Newtonsoft.Json.Linq.JTokenEqualityComparer();
                                                tempArray2.Where(e => comparer.Equals(e, jt)).ToList().ForEach(e => e.Remove());
                                                if (tempArray2.Count() < tempArray2Count)
                                                {
                                                    tempArray1.Remove(jt);
                                                    tempArray2Count = tempArray2.Count();
                                                    i--;
                                                }
                                            }

                                        }
                                        else
                                        {
                                            for (int i = 0; i < tempArray2.Count(); i++)
                                            {
                                                Newtonsoft.Json.Linq.JToken jt = tempArray2[i];
                                                Newtonsoft.Json.Linq.JTokenEqualityComparer comparer = new Newtonsoft.Json.Linq.JTokenEqualityComparer();
                                                tempArray1.Where(e => comparer.Equals(e, jt)).ToList().ForEach(e => e.Remove());
                                                if (tempArray1.Count() < tempArray1Count)
                                                {
                                                    tempArray2.Remove(jt);
                                                    tempArray1Count = tempArray1.Count();
                                                    i--;
                                                }
                                            }
                                        }




                                        foreach (var token in tempArray1)
                                        {
                                            deepDifference.Add(item.First().ToString() + " => " + Environment.NewLine + Office365Checker.Properties.Language.str_Added + ": " + token.ToString());
                                        }
                                        foreach (var token in tempArray2)
                                        {
                                            deepDifference.Add(item.First().ToString() + " => " + Environment.NewLine + Office365Checker.Properties.Language.str_Deleted + ": " + token.ToString());
                                        }








                                        // As in the first pass, a member list is never also
                                        // compared as plain text.
                                        continue;
                                    }

                                    if (temp1Item[k].ToString() != temp2Item[k].ToString())
                                    {
                                        // The older text comes from the temp1 partner (temp2Item)
                                        // and the newer from the walked temp2 item (temp1Item);
                                        // unlike the first pass, no newline follows the new label.
                                        deepDifference.Add(item.First().ToString() + " => " + Environment.NewLine + Office365Checker.Properties.Language.str_old + ": " + temp2Item[k].ToString() + Environment.NewLine + Office365Checker.Properties.Language.str_new + ": " + temp1Item[k].ToString());
                                    }
                                }
                                // Recorded in swapped slots: the walked temp2 item goes into next
                                // and its temp1 partner into previous, so the removal below takes
                                // each one from its own side.
                                next.Add(item);
                                previous.Add(results.FirstOrDefault());

                            }

                        }
                    }




                    // Takes the paired items out, leaving only the unpaired ones to be listed as
                    // deleted or added. JArray.Remove works on the token instance and leaves the
                    // array unchanged when that token is already gone, which covers a temp2 item
                    // that was the first match for two temp1 items.
                    foreach (var token in previous)
                    {
                        temp1.Remove(token);
                    }
                    foreach (var token in next)
                    {
                        temp2.Remove(token);
                    }

                }
                else
                {
                    //Special Stacks
                    Newtonsoft.Json.Linq.JObject original = (Newtonsoft.Json.Linq.JObject)temp1.FirstOrDefault().First();
                    Newtonsoft.Json.Linq.JObject compare = (Newtonsoft.Json.Linq.JObject)temp2.FirstOrDefault().First();
                    // Walks the older object's keys in their stored order, so the change entries
                    // come out in that order, each labelled with the area's objectType and the
                    // key.
                    foreach (var kvp in original)
                    {
                        // Compares only the keys present in the older object, so a key that exists
                        // only in the newer one is never listed. The JSON text is compared, so an
                        // array or object value is compared too.
                        if (original[kvp.Key]?.ToString() != compare[kvp.Key]?.ToString())
                        {
                            try
                            {
                                // The country key is never listed, even when its values differ.
                                if (kvp.Key != "country")
                                {
                                    // If the newer side lacks the key, ToString() throws; the
                                    // catch then adds a German "comparison error" line instead.
                                    deepDifference.Add(strOriginal[z, 0] + " " + kvp.Key + " => " + Environment.NewLine + Office365Checker.Properties.Language.str_old + ": " + Environment.NewLine + original[kvp.Key].ToString() + Environment.NewLine + Office365Checker.Properties.Language.str_new + ": " + Environment.NewLine + compare[kvp.Key].ToString() + Environment.NewLine);
                                }
                            }
                            catch
                            {
                                deepDifference.Add("Vergleichsfehler bei " + kvp.Key.ToString());
                            }
                        }
                    }
                    // Clearing both arrays keeps the single-object area from also listing its
                    // whole object as deleted and added below, so it reports changes only.
                    temp1.Clear();
                    temp2.Clear();
                }


                // Output order is deleted lines, then added lines, then changed entries. Each line
                // starts with a newline and its localized label, and an entry may carry further
                // newlines, so the caller can type the lines one after another.
                foreach (var token in temp1)
                {
                    myList.Add(Environment.NewLine + Office365Checker.Properties.Language.str_Deleted + ": " + token.ToString());
                }
                foreach (var token in temp2)
                {
                    myList.Add(Environment.NewLine + Office365Checker.Properties.Language.str_Added + ": " + token.ToString());
                }
                foreach (var obj in deepDifference)
                {
                    myList.Add(Environment.NewLine + Office365Checker.Properties.Language.str_Changed + ": " + obj);
                }
            }
            catch (Exception ex)
            {
                // Names the area by its objectType from column 0, unlike getDifferenceCount, which
                // names it by the display name from column 2 and also logs the message.
                myList.Add("Error at " + strOriginal[z, 0] + Environment.NewLine + ex.Message);
            }
            return myList;
        }

        /// <summary>
        /// Same matching as getDifference, but it returns counts as "deleted#added#changed", where
        /// changed is the number of change entries, not of items. Example: one item removed, two
        /// added and three fields changed on paired items gives "1#2#3". The caller splits on '#',
        /// so a result with fewer than three parts is read as an error. Unlike getDifference, the
        /// five single-object areas run through keyed matching here too.
        /// </summary>
        private string getDifferenceCount(int z, int order)
        {
            Newtonsoft.Json.Linq.JArray temp1;
            Newtonsoft.Json.Linq.JArray temp2;
            string countstring = "";

            // Same in-place rewrite as in getDifference. cmd2_click calls this method before any
            // Details report can be made, so the replacements are already in place when
            // getDifference later runs on the same row.
            strOriginal[z, 1] = strOriginal[z, 1].Replace('§', '\'');
            strOriginal[z, 1] = strOriginal[z, 1].Replace('€', '"');
            strCompare[z, 1] = strCompare[z, 1].Replace('§', '\'');
            strCompare[z, 1] = strCompare[z, 1].Replace('€', '"');

            // In the usual flow this is the first bracket wrap of the five single-object rows:
            // cmd2_click calls this method once for each differing area, and getDifference adds
            // the second wrap that its single-object branch relies on.
            if (strOriginal[z, 0] == "AAD_Info" || strOriginal[z, 0] == "Ex_Info" || strOriginal[z, 0] == "Org_Info" || strOriginal[z, 0] == "Org_Location" || strOriginal[z, 0] == "SC_Adminlogging")
            {
                strOriginal[z, 1] = "[" + strOriginal[z, 1] + "]";
                strCompare[z, 1] = "[" + strCompare[z, 1] + "]";
            }
            try
            {
                if (order == 0)
                {
                    temp1 = (Newtonsoft.Json.Linq.JArray)Newtonsoft.Json.JsonConvert.DeserializeObject(strOriginal[z, 1]);
                    temp2 = (Newtonsoft.Json.Linq.JArray)Newtonsoft.Json.JsonConvert.DeserializeObject(strCompare[z, 1]);
                }
                else
                {
                    temp1 = (Newtonsoft.Json.Linq.JArray)Newtonsoft.Json.JsonConvert.DeserializeObject(strCompare[z, 1]);
                    temp2 = (Newtonsoft.Json.Linq.JArray)Newtonsoft.Json.JsonConvert.DeserializeObject(strOriginal[z, 1]);
                }
                // The set difference and the keyed pairing below work exactly as in getDifference;
                // only the entry texts, tagged A to F, differ, and those texts are only counted,
                // not shown.
                int temp1Count = temp1.Count();
                int temp2Count = temp2.Count();
                // Original is smaller than new
                if (temp1.Count() <= temp2.Count())
                {
                    for (int i = 0; i < temp1.Count(); i++)
                    {
                        Newtonsoft.Json.Linq.JToken jt = temp1[i];
                        Newtonsoft.Json.Linq.JTokenEqualityComparer comparer = new Newtonsoft.Json.Linq.JTokenEqualityComparer();
                        temp2.Where(e => comparer.Equals(e, jt)).ToList().ForEach(e => e.Remove());
                        if (temp2.Count() < temp2Count)
                        {
                            temp1.Remove(jt);
                            temp2Count = temp2.Count();
                            i--;
                        }
                    }

                }
                else
                {
                    for (int i = 0; i < temp2.Count(); i++)
                    {
                        Newtonsoft.Json.Linq.JToken jt = temp2[i];
                        Newtonsoft.Json.Linq.JTokenEqualityComparer comparer = new Newtonsoft.Json.Linq.JTokenEqualityComparer();
                        temp1.Where(e => comparer.Equals(e, jt)).ToList().ForEach(e => e.Remove());
                        if (temp1.Count() < temp1Count)
                        {
                            temp2.Remove(jt);
                            temp1Count = temp1.Count();
                            i--;
                        }
                    }

                }




                // Main
                List<string> deepDifference = new List<string>();
                List<Newtonsoft.Json.Linq.JToken> previous = new List<Newtonsoft.Json.Linq.JToken>();
                List<Newtonsoft.Json.Linq.JToken> next = new List<Newtonsoft.Json.Linq.JToken>();

                // There is no single-object branch here. For a single-object area each side holds
                // one element after the wrap. When they differ and share the key value, the pair
                // contributes one change entry per differing position, the country key included.
                // When the key value itself changed, no pair forms and the count reads 1 deleted
                // and 1 added.
                if (temp1.Count() <= temp2.Count() && temp1.Count() > 0)
                {
                    foreach (var item in temp1)
                    {
                        IEnumerable<Newtonsoft.Json.Linq.JToken> results;
                        if (item["name"] != null)
                        {
                            results = temp2.Where(obj => obj.Value<string>("name") == item["name"].ToString());
                        }
                        else if (item["displayName"] != null)
                        {
                            results = temp2.Where(obj => obj.Value<string>("displayName") == item["displayName"].ToString());
                        }
                        else if (item["displayname"] != null)
                        {
                            results = temp2.Where(obj => obj.Value<string>("displayname") == item["displayname"].ToString());
                        }
                        else if (item["exoDisplayName"] != null)
                        {
                            results = temp2.Where(obj => obj.Value<string>("exoDisplayName") == item["exoDisplayName"].ToString());
                        }
                        else if (item["product"] != null)
                        {
                            results = temp2.Where(obj => obj.Value<string>("product") == item["product"].ToString());
                        }
                        else if (item["Name"] != null)
                        {
                            results = temp2.Where(obj => obj.Value<string>("Name") == item["Name"].ToString());
                        }
                        else
                        {
                            results = temp2.Where(obj => obj.Value<string>("identity") == item["identity"].ToString());

                        }
                        // An item without a partner stays in its array and ends up in the deleted
                        // count, or in the added count for the mirror pass.
                        if (results.Count() == 0) { results = null; }
                        if (results != null)
                        {
                            List<Newtonsoft.Json.Linq.JToken> temp1Item = item.ToList();
                            List<Newtonsoft.Json.Linq.JToken> temp2Item = results.FirstOrDefault().ToList();
                            for (int k = 0; k < Math.Min(temp1Item.Count(), temp2Item.Count()); k++)
                            {
                                if (temp1Item[k].ToString().Contains("members\""))
                                {
                                    var tempArray1 = Newtonsoft.Json.Linq.JArray.Parse(temp1Item[k].First().ToString());
                                    var tempArray2 = Newtonsoft.Json.Linq.JArray.Parse(temp2Item[k].First().ToString());

                                    int tempArray1Count = tempArray1.Count();
                                    int tempArray2Count = tempArray2.Count();

                                    if (tempArray1.Count() <= tempArray2.Count())
                                    {
                                        for (int i = 0; i < tempArray1.Count(); i++)
                                        {
                                            Newtonsoft.Json.Linq.JToken jt = tempArray1[i];
                                            Newtonsoft.Json.Linq.JTokenEqualityComparer comparer = new Newtonsoft.Json.Linq.JTokenEqualityComparer();
                                            tempArray2.Where(e => comparer.Equals(e, jt)).ToList().ForEach(e => e.Remove());
                                            if (tempArray2.Count() < tempArray2Count)
                                            {
                                                tempArray1.Remove(jt);
                                                tempArray2Count = tempArray2.Count();
                                                i--;
                                            }
                                        }

                                    }
                                    else
                                    {
                                        for (int i = 0; i < tempArray2.Count(); i++)
                                        {
                                            Newtonsoft.Json.Linq.JToken jt = tempArray2[i];
                                            Newtonsoft.Json.Linq.JTokenEqualityComparer comparer = new Newtonsoft.Json.Linq.JTokenEqualityComparer();
                                            tempArray1.Where(e => comparer.Equals(e, jt)).ToList().ForEach(e => e.Remove());
                                            if (tempArray1.Count() < tempArray1Count)
                                            {
                                                tempArray2.Remove(jt);
                                                tempArray1Count = tempArray1.Count();
                                                i--;
                                            }
                                        }
                                    }


                                    // Each leftover member counts as one change: a paired group
                                    // that gained two members and lost one adds 3 to the changed
                                    // count, not to the deleted or added counts.
                                    foreach (var token in tempArray1)
                                    {
                                        deepDifference.Add(item.First().ToString() + " A=> " + Environment.NewLine + Office365Checker.Properties.Language.str_Deleted + ": " + Environment.NewLine + token.ToString());
                                    }
                                    foreach (var token in tempArray2)
                                    {
                                        deepDifference.Add(item.First().ToString() + " B=> " + Environment.NewLine + Office365Checker.Properties.Language.str_Added + ": " + Environment.NewLine + token.ToString());
                                    }
                                    continue;
                                }


                                // Every differing position adds one change, so a pair that differs
                                // in four properties adds 4 to the changed count.
                                if (temp1Item[k].ToString() != temp2Item[k].ToString())
                                {
                                    deepDifference.Add(item.First().ToString() + " C=> " + Environment.NewLine + Office365Checker.Properties.Language.str_old + ": " + temp1Item[k].ToString() + Environment.NewLine + Office365Checker.Properties.Language.str_new + ": " + Environment.NewLine + temp2Item[k].ToString() + Environment.NewLine);
                                }
                            }
                            previous.Add(item);
                            next.Add(results.FirstOrDefault());

                        }

                    }
                }



                // Other Way round
                if (temp2.Count() < temp1.Count() && temp2.Count() > 0)
                {
                    foreach (var item in temp2)
                    {
                        IEnumerable<Newtonsoft.Json.Linq.JToken> results;
                        if (item["name"] != null)
                        {
                            results = temp1.Where(obj => obj.Value<string>("name") == item["name"].ToString());
                        }
                        else if (item["displayName"] != null)
                        {
                            results = temp1.Where(obj => obj.Value<string>("displayName") == item["displayName"].ToString());
                        }
                        else if (item["displayname"] != null)
                        {
                            results = temp1.Where(obj => obj.Value<string>("displayname") == item["displayname"].ToString());
                        }
                        else if (item["exoDisplayName"] != null)
                        {
                            results = temp1.Where(obj => obj.Value<string>("exoDisplayName") == item["exoDisplayName"].ToString());
                        }
                        else if (item["product"] != null)
                        {
                            results = temp1.Where(obj => obj.Value<string>("product") == item["product"].ToString());
                        }
                        else if (item["Name"] != null)
                        {
                            results = temp1.Where(obj => obj.Value<string>("Name") == item["Name"].ToString());
                        }
                        else
                        {
                            results = temp1.Where(obj => obj.Value<string>("identity") == item["identity"].ToString());

                        }
                        if (results.Count() == 0) { results = null; }
                        if (results != null)
                        {
                            List<Newtonsoft.Json.Linq.JToken> temp1Item = item.ToList();
                            List<Newtonsoft.Json.Linq.JToken> temp2Item = results.FirstOrDefault().ToList();
                            for (int k = 0; k < Math.Min(temp1Item.Count(), temp2Item.Count()); k++)
                            {

                                if (temp1Item[k].ToString().Contains("members\""))
                                {


                                    var tempArray1 = Newtonsoft.Json.Linq.JArray.Parse(temp1Item[k].First().ToString());
                                    var tempArray2 = Newtonsoft.Json.Linq.JArray.Parse(temp2Item[k].First().ToString());

                                    int tempArray1Count = tempArray1.Count();
                                    int tempArray2Count = tempArray2.Count();

                                    if (tempArray2.Count() <= tempArray2Count)
                                    {
                                        for (int i = 0; i < tempArray1.Count(); i++)
                                        {
                                            Newtonsoft.Json.Linq.JToken jt = tempArray1[i];
                                            Newtonsoft.Json.Linq.JTokenEqualityComparer comparer = new Newtonsoft.Json.Linq.JTokenEqualityComparer();
                                            tempArray2.Where(e => comparer.Equals(e, jt)).ToList().ForEach(e => e.Remove());
                                            if (tempArray2.Count() < tempArray2Count)
                                            {
                                                tempArray1.Remove(jt);
                                                tempArray2Count = tempArray2.Count();
                                                i--;
                                            }
                                        }

                                    }
                                    else
                                    {
                                        for (int i = 0; i < tempArray2.Count(); i++)
                                        {
                                            Newtonsoft.Json.Linq.JToken jt = tempArray2[i];
                                            Newtonsoft.Json.Linq.JTokenEqualityComparer comparer = new Newtonsoft.Json.Linq.JTokenEqualityComparer();
                                            tempArray1.Where(e => comparer.Equals(e, jt)).ToList().ForEach(e => e.Remove());
                                            if (tempArray1.Count() < tempArray1Count)
                                            {
                                                tempArray2.Remove(jt);
                                                tempArray1Count = tempArray1.Count();
                                                i--;
                                            }
                                        }
                                    }




                                    // In this mirror pass tempArray1 holds the walked temp2 item's
                                    // members, so its leftovers are tagged added and tempArray2's
                                    // deleted; both only add to the changed count.
                                    foreach (var token in tempArray1)
                                    {
                                        deepDifference.Add(item.First().ToString() + " D=> " + Environment.NewLine + Office365Checker.Properties.Language.str_Added + ": " + token.ToString());
                                    }
                                    foreach (var token in tempArray2)
                                    {
                                        deepDifference.Add(item.First().ToString() + " E=> " + Environment.NewLine + Office365Checker.Properties.Language.str_Deleted + ": " + token.ToString());
                                    }








                                    continue;
                                }

                                if (temp1Item[k].ToString() != temp2Item[k].ToString())
                                {
                                    deepDifference.Add(item.First().ToString() + " F=> " + Environment.NewLine + Office365Checker.Properties.Language.str_old + ": " + temp2Item[k].ToString() + Environment.NewLine + Office365Checker.Properties.Language.str_new + ": " + temp1Item[k].ToString());
                                }
                            }
                            next.Add(item);
                            previous.Add(results.FirstOrDefault());

                        }

                    }
                }




                // After this step the first two counts cover unpaired items only.
                foreach (var token in previous)
                {
                    temp1.Remove(token);
                }
                foreach (var token in next)
                {
                    temp2.Remove(token);
                }




                // The counts follow the sides, not the tables: the first number is always temp1's
                // leftovers, which with order 1 come from strCompare. cmd2_click shows the first
                // number as deleted and the second as added.
                countstring = temp1.Count().ToString() + "#" + temp2.Count().ToString() + "#" + deepDifference.Count().ToString();

            }
            catch (Exception ex)
            {
                // The area is named by its display name from column 2, and the same text is
                // written to the log before it is returned.
                countstring = "Error at " + strOriginal[z, 2] + " " + ex.Message;
                writeLog(countstring);

            }
            return countstring;
        }

        /// <summary>
        /// Appends the entry between dashed lines to a log file at a fixed path, creating the
        /// folder if it does not exist.
        /// </summary>
        private void writeLog(string temp)
        {
            // CreateDirectory does nothing when the folder already exists. Passing true to the
            // StreamWriter appends, so the log keeps growing across runs and is never trimmed
            // here.
            Directory.CreateDirectory(@"C:\Data\office365checker");
            using (StreamWriter sw = new StreamWriter(@"C:\Data\office365checker\log.txt", true))
            {
                sw.WriteLine("-------------------------------------------------------");
                // DateTime.Now.ToString() uses the current culture's date format. Every entry
                // carries the "(Compare Error)" tag, including the progress lines that
                // showDifference writes.
                sw.WriteLine(DateTime.Now.ToString() + ": (Compare Error) " + temp + Environment.NewLine);
                sw.WriteLine("-------------------------------------------------------");
                sw.Close();
            }
        }
    }
}
