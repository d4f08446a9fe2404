/*
 * Looks up available module updates in channel/item XML feeds. For each request it loads the feed
 * from a URI template, keeps items whose category matches the module name and that have a link,
 * and picks the item with the highest version in its title. An UpdateRequest is returned only when
 * VersioningHelper.IsVersionMajor reports that version as an update relative to the current one at
 * the requested major level. The list overload collects those results, and any error during a
 * lookup makes that lookup yield null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using raldelio.system.versioning;
using System.Xml.Linq;

namespace selneRia.classes.versioning
{
    public static class ProductUpdateHelper
    {
        /// <summary>
        /// Checks the update.
        /// </summary>
        /// <param name="someUpdateCheckRequests">The some update check requests.</param>
        /// <param name="aCurrentVersion">A current version.</param>
        /// <returns></returns>
        public static List<UpdateRequest> CheckUpdate(List<UpdateCheckRequest> someUpdateCheckRequests, string aCurrentVersion = "")
        {
            List<UpdateRequest> somUpdateRequests = new List<UpdateRequest>();

            if (someUpdateCheckRequests != null)
            {
                foreach (UpdateCheckRequest objItem in someUpdateCheckRequests)
                {
                    UpdateRequest objUpdate = CheckUpdate(objItem);
                    if (objUpdate != null) somUpdateRequests.Add(objUpdate);
                }
            }

            return somUpdateRequests;
        }

        /// <summary>
        /// Checks the update.
        /// </summary>
        /// <param name="aUpdateCheckRequest">An update check request.</param>
        /// <returns></returns>
        public static UpdateRequest CheckUpdate(UpdateCheckRequest aUpdateCheckRequest)
        {
            UpdateRequest objResult = null;

            if (aUpdateCheckRequest != null)
            {
                try
                {
                    // DTDs are parsed, but with no resolver, so external DTDs and entities are not
                    // fetched.
                    XmlReaderSettings objSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null };
                    XDocument objDoc;
                    // {0} is replaced with the current version and {1} with the module name; for
                    // example, a template version.xml?v={0}&m={1} with version 1.2 and module Core
                    // becomes version.xml?v=1.2&m=Core.
                    using (XmlReader objReader = XmlReader.Create(aUpdateCheckRequest.VersioningInformationFileUri.Replace("{0}", aUpdateCheckRequest.CurrentVersion).Replace("{1}", aUpdateCheckRequest.ModuleName), objSettings))
                        objDoc = XDocument.Load(objReader);

                    // The break below makes the body run at most once, so the loop only acts as a
                    // null check on the document.
                    while (objDoc != null)
                    {
                        // The first descendant is the root element. A module name of Data Tools
                        // matches a category of DATA_TOOLS or data_tools, because both sides are
                        // upper-cased and spaces become underscores.
                        var objItems = from objItem in objDoc.Descendants().First().Elements("channel").Elements("item")
                                       where (objItem.Element("category") != null && objItem.Element("category").Value != null
                                       && objItem.Element("category").Value.ToUpper() == aUpdateCheckRequest.ModuleName.ToUpper().Replace(" ", "_")
                                       && objItem.Element("link") != null)
                                       select objItem;

                        // Ordering uses zero-padded version strings, so 1.10 sorts above 1.9. An
                        // item without a title throws here, and the catch turns that into a null
                        // result.
                        var objItem2 = (from objItem in objItems
                                        orderby ReduceVersionString(objItem.Element("title").Value) descending
                                        select objItem).FirstOrDefault();

                        if (objItem2 != null)
                        {
                            string[] somSplitArray = objItem2.Element("title").Value.Split(' ');
                            // The version is the title's last space-separated word, lowercased
                            // with every v removed, so Release v1.4.2 yields 1.4.2.
                            string strVersion = somSplitArray[somSplitArray.Length - 1].Trim().ToLower().Replace("v", "");

                            var objIsMajorVersionResult = VersioningHelper.IsVersionMajor(strVersion, aUpdateCheckRequest.CurrentVersion, aUpdateCheckRequest.MajorUpdateLevel);
                            // A null or false result from the version check means no update is
                            // reported.
                            if (objIsMajorVersionResult.HasValue && objIsMajorVersionResult.Value == true)
                            {
                                objResult = new UpdateRequest();
                                objResult.ModuleName = aUpdateCheckRequest.ModuleName;
                                objResult.NewVersion = strVersion;
                                objResult.DownloadUri = objItem2.Element("link").Value;

                                if (objItem2.Element("description") != null && objItem2.Element("description").Value != null)
                                    objResult.InformationText = objItem2.Element("description").Value;
                            }
                        }

                        break;
                    }
                }
                catch
                {
                }
            }

            return objResult;
        }

        /// <summary>
        /// Reduces the version string.
        /// </summary>
        /// <param name="aValue">A value.</param>
        /// <returns></returns>
        private static string ReduceVersionString(string aValue)
        {
            if (aValue != null)
            {
                string[] somStringSplit = aValue.Split(' ');
                string strVersion = "";

                if (somStringSplit.Length > 0)
                    strVersion = somStringSplit[somStringSplit.Length - 1].Trim().ToLower().Replace("v", "");

                // A title ending in beta reduces to an empty string, which sorts below every
                // numbered version in the descending order used above.
                return (strVersion == "beta") ? "" : string.Join(".", strVersion.Split('.').Select(FormatVersionPart).ToList());
            }

            return "";
        }

        /// <summary>
        /// Formats a single part of a version number as a zero padded string.
        /// </summary>
        /// <param name="aValue">A value.</param>
        /// <returns></returns>
        private static string FormatVersionPart(string aValue)
        {
            int intValue = 0;
            // A part that is not a whole number, such as 2rc, counts as 0.
            int.TryParse(aValue, out intValue);

            // Padding each part with leading zeros to eight digits makes string comparison agree
            // with numeric order, because 9 becomes 00000009, which sorts below 00000010.
            return intValue.ToString("00000000.");
        }
    }
}
