/*
 * Fills the device-profile and Windows Media profile lists of the capture slave from embedded
 * resources, and holds helpers that build and check a key checksum. LoadDeviceProfilesFromRES
 * parses an XML resource into DSDeviceProfile items and appends them to FDevicesProfiles.
 * LoadWMSystemProfiles pairs name and description lists into DSWMV8Profile items and gives the
 * first ones GUIDs. Every XPath, attribute name and format string comes from
 * SettingsResolver.FeatureFlags.GetString, and the loaders only append, so calling one twice adds
 * duplicates. ValidateKey strips a separator, needs 24 characters and compares the last four with
 * the GetSDByteStr checksum of the first twenty.
 */
namespace VisioForge.VideoCapture
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Xml;
    using VisioForge.MediaFramework;
    using VisioForge.MediaFramework.Classes;

    public sealed partial class VideoCaptureSlave : IDisposable
    {
        /// <summary>
        /// Builds one DSDeviceProfile per child of the profiles node, with flags, optional filter
        /// names and two connection lists, and appends each to FDevicesProfiles.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadDeviceProfilesFromRES()
        {
            // When feature 412 is off, the method returns before reading the resource and the list
            // stays unchanged.
            if (!SettingsResolver.FeatureFlags.IsEnabled(412))
            {
                return;
            }

            try
            {
                string xml = SharedResources.DeviceProfiles();
                XmlDocument document = new XmlDocument();
                document.LoadXml(xml);
                // The XPath string comes from the feature settings; if it matches nothing, no
                // profiles are added and no exception is raised.
                XmlNode profilesNode = document.SelectSingleNode(SettingsResolver.FeatureFlags.GetString(14552));
                if (profilesNode == null)
                {
                    return;
                }

                // Any exception below, such as a missing required attribute whose indexer returns
                // null before .Value is read, ends the whole loop in the outer catch; profiles
                // added before that point stay in the list.
                for (int profileIndex = 0; profileIndex < profilesNode.ChildNodes.Count; profileIndex++)
                {
                    DSDeviceProfile item = new DSDeviceProfile();
                    XmlNode profileNode = profilesNode.ChildNodes[profileIndex];
                    // XmlNode.Attributes is null for non-element nodes such as comments and text,
                    // so those children are skipped instead of failing.
                    if (profileNode == null || profileNode.Attributes == null)
                    {
                        continue;
                    }

                    // These eight attributes are required: a profile element that lacks any of
                    // them throws here and stops the whole load.
                    item.OfficialName = profileNode.Attributes[SettingsResolver.FeatureFlags.GetString(14568)].Value;
                    item.Device = profileNode.Attributes[SettingsResolver.FeatureFlags.GetString(14598)].Value;
                    SetDeviceProfileId(item, profileNode.Attributes[SettingsResolver.FeatureFlags.GetString(14610)].Value);
                    SetDeviceProfileTv(item, DSDeviceProfile.StringToBool(profileNode.Attributes[SettingsResolver.FeatureFlags.GetString(14618)].Value));
                    SetDeviceProfileRadio(item, DSDeviceProfile.StringToBool(profileNode.Attributes[SettingsResolver.FeatureFlags.GetString(14626)].Value));
                    SetDeviceProfileBda(item, DSDeviceProfile.StringToBool(profileNode.Attributes[SettingsResolver.FeatureFlags.GetString(14640)].Value));
                    SetDeviceProfileMpeg2(item, DSDeviceProfile.StringToBool(profileNode.Attributes[SettingsResolver.FeatureFlags.GetString(14650)].Value));
                    item.MCE = DSDeviceProfile.StringToBool(profileNode.Attributes[SettingsResolver.FeatureFlags.GetString(14666)].Value);

                    // The filters section and each filter node inside it are optional; a missing
                    // node leaves that field at its default, but a present node must carry its
                    // attribute.
                    XmlNode filtersNode = profileNode.SelectSingleNode(SettingsResolver.FeatureFlags.GetString(14676));
                    if (filtersNode != null)
                    {
                        XmlNode filterNode = filtersNode.SelectSingleNode(SettingsResolver.FeatureFlags.GetString(14694));
                        if (filterNode != null && filterNode.Attributes != null)
                        {
                            SetDeviceProfileTvTuner(item, filterNode.Attributes[SettingsResolver.FeatureFlags.GetString(14712)].Value);
                        }

                        filterNode = filtersNode.SelectSingleNode(SettingsResolver.FeatureFlags.GetString(14724));
                        if (filterNode != null && filterNode.Attributes != null)
                        {
                            SetDeviceProfileTvAudio(item, filterNode.Attributes[SettingsResolver.FeatureFlags.GetString(14742)].Value);
                        }

                        filterNode = filtersNode.SelectSingleNode(SettingsResolver.FeatureFlags.GetString(14754));
                        if (filterNode != null && filterNode.Attributes != null)
                        {
                            item.Crossbar = filterNode.Attributes[SettingsResolver.FeatureFlags.GetString(14774)].Value;
                        }

                        filterNode = filtersNode.SelectSingleNode(SettingsResolver.FeatureFlags.GetString(14786));
                        if (filterNode != null && filterNode.Attributes != null)
                        {
                            SetDeviceProfileMux(item, filterNode.Attributes[SettingsResolver.FeatureFlags.GetString(14796)].Value);
                        }

                        filterNode = filtersNode.SelectSingleNode(SettingsResolver.FeatureFlags.GetString(14808));
                        if (filterNode != null && filterNode.Attributes != null)
                        {
                            SetDeviceProfileVideoEncoder(item, filterNode.Attributes[SettingsResolver.FeatureFlags.GetString(14832)].Value);
                        }

                        filterNode = filtersNode.SelectSingleNode(SettingsResolver.FeatureFlags.GetString(14844));
                        if (filterNode != null && filterNode.Attributes != null)
                        {
                            item.AudioEncoder = filterNode.Attributes[SettingsResolver.FeatureFlags.GetString(14868)].Value;
                        }
                    }

                    // Connections from this node go to ConnectionsEnc; those from the node
                    // selected further down go to ConnectionsSrc. Both loops follow the same
                    // rules.
                    XmlNode connectionsNode = profileNode.SelectSingleNode(SettingsResolver.FeatureFlags.GetString(14880));
                    if (connectionsNode != null)
                    {
                        for (int connectionIndex = 0; connectionIndex < connectionsNode.ChildNodes.Count; connectionIndex++)
                        {
                            XmlNode connectionNode = connectionsNode.ChildNodes[connectionIndex];
                            // Only element children are read; each must have all four source and
                            // destination attributes, or the load ends in the outer catch.
                            if (connectionNode.Attributes == null)
                            {
                                continue;
                            }

                            DSConnection connection = new DSConnection
                            {
                                SrcFilter = connectionNode.Attributes[SettingsResolver.FeatureFlags.GetString(14914)].Value,
                                SrcPin = connectionNode.Attributes[SettingsResolver.FeatureFlags.GetString(14938)].Value,
                                DestFilter = connectionNode.Attributes[SettingsResolver.FeatureFlags.GetString(14956)].Value,
                                DestPin = connectionNode.Attributes[SettingsResolver.FeatureFlags.GetString(14982)].Value
                            };
                            item.ConnectionsEnc.Add(connection);
                        }
                    }

                    connectionsNode = profileNode.SelectSingleNode(SettingsResolver.FeatureFlags.GetString(15002));
                    if (connectionsNode != null)
                    {
                        for (int connectionIndex = 0; connectionIndex < connectionsNode.ChildNodes.Count; connectionIndex++)
                        {
                            XmlNode connectionNode = connectionsNode.ChildNodes[connectionIndex];
                            if (connectionNode.Attributes == null)
                            {
                                continue;
                            }

                            DSConnection connection = new DSConnection
                            {
                                SrcFilter = connectionNode.Attributes[SettingsResolver.FeatureFlags.GetString(15036)].Value,
                                SrcPin = connectionNode.Attributes[SettingsResolver.FeatureFlags.GetString(15060)].Value,
                                DestFilter = connectionNode.Attributes[SettingsResolver.FeatureFlags.GetString(15078)].Value,
                                DestPin = connectionNode.Attributes[SettingsResolver.FeatureFlags.GetString(15104)].Value
                            };
                            item.ConnectionsSrc.Add(connection);
                        }
                    }

                    // The item is appended only after all its attributes and connections were read
                    // without an exception.
                    this.FDevicesProfiles.Add(item);
                }
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void LoadTrustedFilters()
        {
        }

        /// <summary>
        /// Passes both fields by reference so SharedResources can set the profile names and their
        /// data together.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadWMInternalProfiles()
        {
            SharedResources.LoadWMInternalProfiles(ref this.FWMVInternalProfiles, ref this.FWMVInternalProfilesData);
        }

        /// <summary>
        /// Builds one DSWMV8Profile per name from the shared WMV8 lists, then gives IDs to the
        /// first 27 in list order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadWMSystemProfiles()
        {
            if (!SettingsResolver.FeatureFlags.IsEnabled(416))
            {
                return;
            }

            SharedResources.WMV8Profiles(out List<string> nameList, out List<string> descriptionList);
            // Names and descriptions are paired by index, so lists of different length add no
            // profiles at all.
            if (nameList.Count != descriptionList.Count)
            {
                return;
            }

            for (int i = 0; i < nameList.Count; i++)
            {
                DSWMV8Profile item = new DSWMV8Profile();
                item.Name = nameList[i];
                SetWmv8ProfileDescription(item, descriptionList[i]);
                this.FWMV8Profiles.Add(item);
            }

            // With an empty list no IDs are set; otherwise each index gets the GUID parsed from
            // its own settings string, and a string that is not a valid GUID throws
            // FormatException out of this method.
            if (this.FWMV8Profiles.Count <= 0)
            {
                return;
            }
            this.FWMV8Profiles[0].ID = new Guid(SettingsResolver.FeatureFlags.GetString(15124));
            this.FWMV8Profiles[1].ID = new Guid(SettingsResolver.FeatureFlags.GetString(15200));
            this.FWMV8Profiles[2].ID = new Guid(SettingsResolver.FeatureFlags.GetString(15276));
            this.FWMV8Profiles[3].ID = new Guid(SettingsResolver.FeatureFlags.GetString(15352));
            this.FWMV8Profiles[4].ID = new Guid(SettingsResolver.FeatureFlags.GetString(15428));
            this.FWMV8Profiles[5].ID = new Guid(SettingsResolver.FeatureFlags.GetString(15504));
            this.FWMV8Profiles[6].ID = new Guid(SettingsResolver.FeatureFlags.GetString(15580));
            this.FWMV8Profiles[7].ID = new Guid(SettingsResolver.FeatureFlags.GetString(15656));
            this.FWMV8Profiles[8].ID = new Guid(SettingsResolver.FeatureFlags.GetString(15732));
            this.FWMV8Profiles[9].ID = new Guid(SettingsResolver.FeatureFlags.GetString(15808));
            this.FWMV8Profiles[10].ID = new Guid(SettingsResolver.FeatureFlags.GetString(15884));
            this.FWMV8Profiles[11].ID = new Guid(SettingsResolver.FeatureFlags.GetString(15960));
            this.FWMV8Profiles[12].ID = new Guid(SettingsResolver.FeatureFlags.GetString(16036));
            this.FWMV8Profiles[13].ID = new Guid(SettingsResolver.FeatureFlags.GetString(16112));
            this.FWMV8Profiles[14].ID = new Guid(SettingsResolver.FeatureFlags.GetString(16188));
            this.FWMV8Profiles[15].ID = new Guid(SettingsResolver.FeatureFlags.GetString(16264));
            this.FWMV8Profiles[16].ID = new Guid(SettingsResolver.FeatureFlags.GetString(16340));
            this.FWMV8Profiles[17].ID = new Guid(SettingsResolver.FeatureFlags.GetString(16416));
            this.FWMV8Profiles[18].ID = new Guid(SettingsResolver.FeatureFlags.GetString(16492));
            this.FWMV8Profiles[19].ID = new Guid(SettingsResolver.FeatureFlags.GetString(16568));
            this.FWMV8Profiles[20].ID = new Guid(SettingsResolver.FeatureFlags.GetString(16644));
            this.FWMV8Profiles[21].ID = new Guid(SettingsResolver.FeatureFlags.GetString(16720));
            this.FWMV8Profiles[22].ID = new Guid(SettingsResolver.FeatureFlags.GetString(16796));
            this.FWMV8Profiles[23].ID = new Guid(SettingsResolver.FeatureFlags.GetString(16872));
            this.FWMV8Profiles[24].ID = new Guid(SettingsResolver.FeatureFlags.GetString(16948));
            this.FWMV8Profiles[25].ID = new Guid(SettingsResolver.FeatureFlags.GetString(17024));
            this.FWMV8Profiles[26].ID = new Guid(SettingsResolver.FeatureFlags.GetString(17100));
        }

        /// <summary>
        /// Mixes bits of seed into one byte; a is reduced to 0..24 and b to 0..2 before use, and
        /// the parity of a picks whether c is ANDed or ORed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte GetSDByte(long seed, byte a, byte b, byte c)
        {
            byte num;
            try
            {
                a = (byte) (a % 25);
                b = (byte) (b % 3);
                if ((a % 2) != 0)
                {
                    // Example, odd branch: seed 0x1234, a 5, b 0, c 0x0F gives (0x91 & 0xFF) ^
                    // (0x1234 & 0x0F) = 0x91 ^ 0x04 = 0x95.
                    num = (byte) (((seed >> a) & 0xff) ^ ((seed >> b) & c));
                }
                else
                {
                    // Example, even branch: seed 0x1234, a 4, b 0, c 0x0F gives 0x23 ^ 0x123F =
                    // 0x121C, and the byte cast keeps 0x1C.
                    num = (byte) (((seed >> a) & 0xff) ^ ((seed >> b) | c));
                }
            }
            catch (Exception)
            {
                num = 0;
            }
            return num;
        }

        /// <summary>
        /// Counts months from a fixed base year: year minus 0x7da times twelve plus month; the byte
        /// cast wraps the count modulo 256.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining), Localizable(false)]
        private static byte GetDateByte()
        {
            DateTime now = DateTime.Now;
            // Example: one year after the base year in March gives 12 + 3 = 15.
            return (byte) (((now.Year - 0x7da) * 12) + now.Month);
        }

        /// <summary>
        /// Computes a two-part running checksum over the low byte of each character and formats it
        /// as a 16-bit number; on an exception the result is an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining), Localizable(false)]
        private static string GetSDByteStr(string s)
        {
            string str2;
            try
            {
                ushort num = 86;
                ushort num5 = 0xaf;
                for (int num3 = 0; num3 < s.Length; num3++)
                {
                    // Both sums are kept in 1..255 by subtracting 0xFF instead of masking; the
                    // inputs never exceed 0xFF + 0xFF, so one subtraction is enough.
                    num5 = (ushort) (num5 + ((byte) s[num3]));
                    if (num5 > 0xff)
                    {
                        num5 = (ushort) (num5 - 0xff);
                    }
                    num = (ushort) (num + num5);
                    if (num > 0xff)
                    {
                        num = (ushort) (num - 0xff);
                    }
                }
                // Trace for "A" (65): num5 = 175 + 65 = 240; num = 86 + 240 = 326, reduced to 71;
                // num2 = 71 * 256 + 240 = 18416 before formatting.
                ushort num2 = (ushort) ((num << 8) + num5);
                str2 = num2.ToString(SettingsResolver.FeatureFlags.GetString(17176)).ToUpperInvariant();
            }
            catch (Exception)
            {
                str2 = string.Empty;
            }
            return str2;
        }

        /// <summary>
        /// Returns the same month count as the overload with no parameters; seed does not enter the
        /// result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining), Localizable(false)]
        private static byte GetDateByte(long seed)
        {
            DateTime now = DateTime.Now;
            return (byte) (((now.Year - 0x7da) * 12) + now.Month);
        }

        /// <summary>
        /// Returns true only when the cleaned key has exactly 24 characters and its last four equal
        /// the checksum of the first twenty; a null key throws inside the try and yields false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining), Localizable(false)]
        private static bool ValidateKey(string key)
        {
            bool flag;
            try
            {
                // Separator strings are removed first and the key is upper-cased, so the length
                // check and the comparison see letters in one case only.
                string str2 = key.Replace(SettingsResolver.FeatureFlags.GetString(17184), string.Empty).ToUpper(CultureInfo.InvariantCulture);
                if (str2.Length != 24)
                {
                    flag = false;
                }
                else
                {
                    // Characters 20..23 are the stored check value; they are cut off so the
                    // checksum covers only characters 0..19, and GetSDByteStr upper-cases its
                    // result to match.
                    string str = str2.Substring(20, 4);
                    str2 = str2.Remove(20, 4);
                    flag = str == GetSDByteStr(str2);
                }
            }
            catch (Exception)
            {
                flag = false;
            }
            return flag;
        }
    }
}
