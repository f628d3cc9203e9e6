/*
 * Reads printer data over SNMP: status and alerts, identity strings, page counters, toner levels
 * and a firmware date. Low-level helpers send Get, GetNext or GetBulk requests with the fixed
 * community string, and the higher-level getters build on them. Most per-printer getters first
 * read a model string and an enterprise number. They then look up a CounterSetting in a static
 * per-IP cache, asking CounterSettingHelper only on a miss and caching only settings with a
 * non-blank cid. The OIDs they query come from that setting, hex octet strings are decoded by
 * shared byte filters, and RefreshPrintersCounterSetting replaces a cached entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using PritaVel.Entity;
using SnmpSharpNet;

namespace PritaVel.Helper
{
    /// <summary>
    /// PrinterSnmpHelper Class
    /// </summary>
    public class PrinterSnmpHelper
    {
        /// <summary>
        /// SNMP community name rw.
        /// </summary>
        public const string SnmpCommunity = "public";
        /// <summary>
        /// cache for printers counter setting.
        /// </summary>
        private static Dictionary<string, CounterSetting> printersCounterSettings = new Dictionary<string, CounterSetting>();
        /// <summary>
        /// Printer device status
        /// </summary>
        public enum EnumDeviceStatus
        {
            /// <summary>
            /// Members take consecutive values counting up from the explicit 1: Unknown is 1,
            /// Running 2, Warning 3, Testing 4 and Down 5.
            /// </summary>
            Unknown = 1,
            Running,
            Warning,
            Testing,
            Down
        };

        #region Snmp SnmpSharpNet API

        /// <summary>
        /// Get oid value
        /// </summary>
        /// <param name="ip">printer ip address</param>
        /// <param name="oid">support a list of oid</param>
        /// <param name="version">snmp version, default the snmp version is v1</param>
        /// <param name="port">the default port is 161</param>
        public static Dictionary<string, string> GetOidValue(string ip, string[] oid, SnmpVersion version = SnmpVersion.Ver1, int port = 161)
        {
            // Keys are the OID strings taken from the reply and values are their ToString text.
            // The dictionary stays empty when the agent returns no packet or reports any nonzero
            // error status, so an empty result does not tell those two cases apart.
            var oidValueList = new Dictionary<string, string>();
            var agentParam = new AgentParameters(new OctetString(SnmpCommunity));
            agentParam.Version = version;
            // The library waits up to 2000 ms per request and retries once before giving up.
            var target = new UdpTarget(new IpAddress(ip), port, 2000, 1);
            var pdu = new Pdu(PduType.Get);
            // Every requested OID goes into one Get PDU, so the agent answers them together; a
            // version 1 agent that cannot serve one of them sets the error status for the whole
            // reply, and the result then comes back empty.
            foreach (string ord in oid)
            {
                pdu.VbList.Add(ord);
            }

            SnmpV1Packet result;
            // There is no catch here: a timeout or an unparsable reply propagates to the caller,
            // while the finally block still closes the socket.
            try
            {
                result = (SnmpV1Packet)target.Request(pdu, agentParam);
            }
            finally
            {
                target.Close();
            }
            if (result != null)
            {
                //ensure valid packet reveived
                if (result.Pdu.ErrorStatus == 0) //0 is SNMP status NoError
                {
                    for (int i = 0; i < result.Pdu.VbList.Count; i++)
                    {
                        // Reply varbinds are copied in the order the agent returned them; a
                        // repeated OID in the reply would make Dictionary.Add throw.
                        oidValueList.Add(result.Pdu.VbList[i].Oid.ToString(), result.Pdu.VbList[i].Value.ToString());
                    }
                }
            }
            return oidValueList;
        }

        /// <summary>
        /// Get oid value
        /// </summary>
        /// <param name="ip">printer ip address</param>
        /// <param name="oid">the oid</param>
        /// <param name="version">snmp version, default the snmp version is v1</param>
        /// <param name="port">the default port is 161</param>
        public static string GetOidValue(string ip, string oid, SnmpVersion version = SnmpVersion.Ver1, int port = 161)
        {
            // Unlike the list overload, every failure comes back as null: a bad address, a
            // timeout, a missing reply or a nonzero error status. The catch swallows the
            // exceptions, and GetFirmwareDate relies on that null to move on to its next source.
            UdpTarget target = null;
            try
            {
                var agentParam = new AgentParameters(new OctetString(SnmpCommunity));
                agentParam.Version = version;
                target = new UdpTarget(new IpAddress(ip), port, 2000, 1);
                var pdu = new Pdu(PduType.Get);
                pdu.VbList.Add(oid);

                var result = (SnmpV1Packet)target.Request(pdu, agentParam);
                if (result == null)
                {
                    return null;
                }
                //ensure valid packet reveived
                if (result.Pdu.ErrorStatus == 0) //0 is SNMP status NoError
                {
                    // Only one varbind was sent, so index 0 holds its value.
                    return result.Pdu.VbList[0].Value.ToString();
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
            finally
            {
                // target stays null when building the agent parameters or the target throws, so
                // the guard closes only a target that exists.
                if (target != null)
                {
                    target.Close();
                }
            }
        }
        #endregion

        #region Snmp SimpleSnmp API

        /// <summary>
        /// Simple Snmp Get -- Get PDU 
        /// </summary>
        /// <param name="ip">printer ip address</param>
        /// <param name="oids">a list of oid</param>
        /// <param name="version">snmp version, default the snmp version is v1</param>
        public static Dictionary<Oid, AsnType> GetOidValueBySimpleSnmp(string ip, string[] oids, SnmpVersion version = SnmpVersion.Ver1)
        {
            // Returns SimpleSnmp's own map keyed by Oid objects, or null when SimpleSnmp reports
            // the target as not valid; a null from Get also passes straight through.
            // GetPrinterConsumables calls this with the default version 1.
            var snmp = new SimpleSnmp(ip, SnmpCommunity);

            if (!snmp.Valid)
            {
                return null;
            }

            return snmp.Get(version, oids);
        }

        /// <summary>
        /// Get this infomation of printing
        /// </summary>
        /// <param name="ip">printer ip address</param>
        /// <param name="oids">a list of oid</param>
        /// <param name="version">snmp version, default the snmp version is v1</param>
        public static Dictionary<string, object> GetOidValue2BySimpleSnmp(string ip, string[] oids, SnmpVersion version = SnmpVersion.Ver1)
        {
            // Sends the same request as GetOidValueBySimpleSnmp, but turns the Oid keys into
            // dotted strings so callers can look values up by text. The values stay as AsnType
            // objects, and null means an invalid target or no reply.
            var snmp = new SimpleSnmp(ip, SnmpCommunity);

            if (!snmp.Valid)
            {
                return null;
            }

            var result = snmp.Get(version, oids);
            if (result == null)
            {
                return null;
            }

            var resultSet = new Dictionary<string, object>();
            foreach (var item in result)
            {
                // Key text comes from Oid.ToString, so lookups must use the dotted form without a
                // leading dot.
                resultSet.Add(item.Key.ToString(), item.Value);
            }
            return resultSet;
        }
        /// <summary>
        /// Get oid value
        /// </summary>
        /// <param name="ip">printer ip address</param>
        /// <param name="oid">the oid</param>
        /// <param name="version">snmp version, default the snmp version is v1</param>
        public static string GetOidValue2BySimpleSnmp(string ip, string oid, SnmpVersion version = SnmpVersion.Ver1)
        {
            // Returns "" rather than null on every failure. When the counter getters pass a failed
            // read to int.TryParse, the parse fails and the count falls back to 0.
            var snmp = new SimpleSnmp(ip, SnmpCommunity);

            if (!snmp.Valid)
            {
                return "";
            }

            var oids = new string[] { oid };
            var result = snmp.Get(version, oids);
            if (result == null)
            {
                return "";
            }

            var value = "";
            // Takes the first value whose text is not empty. Only one OID is requested, so this is
            // that value, or "" when the reply is empty.
            foreach (var item in result)
            {
                if (!string.IsNullOrEmpty(item.Value.ToString()))
                {
                    value = item.Value.ToString();
                    break;
                }
            }

            return value;
        }
        /// <summary>
        /// Get oid value
        /// </summary>
        /// <param name="ip">printer ip address</param>
        /// <param name="oid">the oid</param>
        public static object GetOidValue2BySimpleSnmp(string ip, string oid)
        {
            // Fixed to version 1, this overload returns the raw AsnType of the first value with
            // non-empty text. It returns null when the target is invalid, when no reply comes, or
            // when every returned value prints as empty.
            var snmp = new SimpleSnmp(ip, SnmpCommunity);

            if (!snmp.Valid)
            {
                return null;
            }

            var oids = new string[] { oid };
            var result = snmp.Get(SnmpVersion.Ver1, oids);
            if (result == null)
            {
                return null;
            }

            object value = null;
            foreach (var item in result)
            {
                if (!string.IsNullOrEmpty(item.Value.ToString()))
                {
                    value = item.Value;
                    break;
                }
            }

            return value;
        }
        #endregion

        #region Printer Alerts

        /// <summary>
        /// fetch printer status information by snmp protocol.
        /// </summary>
        /// <param name="ip">printer ip address</param>
        /// <param name="alertsList">printer alerts</param>
        /// <param name="version">snmp version, default is v1</param>
        /// <returns></returns>
        public static Hashtable GetPrinterStatus(string ip, out List<Alerts> alertsList, SnmpVersion version = SnmpVersion.Ver1)
        {
            // The Hashtable is the whole report. It may hold "DeviceStatus" and an "Exception" or
            // "SnmpError" entry, plus one entry per OID found under the status description root.
            // alertsList is created first, so every early return still hands back an empty list
            // rather than null.
            var result = new Hashtable();
            alertsList = new List<Alerts>();
            // A null or empty IP returns an empty table with no keys at all, before any network
            // traffic.
            if (string.IsNullOrEmpty(ip))
            {
                return result;
            }

            // A failed ping skips all SNMP work; "-1" under DeviceStatus marks that no status was
            // read.
            if (!PingPrinter(ip))
            {
                result.Add("DeviceStatus", "-1");
                result.Add("Exception", "Ping failed.");
                return result;
            }

            try
            {
                // The model and the enterprise number are read on every call, even when the
                // setting is already cached, so each call costs these two SNMP exchanges first.
                var modelString = GetPrinterDefaultModel(ip, version);
                var enterpriseNumber = GetEnterpriseNumber(ip, version);
                CounterSetting printerCounterSetting;
                // On a cache miss, only a setting whose cid is non-blank is cached. A printer
                // whose setting cannot be resolved is therefore looked up again on every later
                // call, and this call reports "-1" with an Exception message.
                if (!printersCounterSettings.TryGetValue(ip, out printerCounterSetting))
                {
                    printerCounterSetting = CounterSettingHelper.GetPrinterCounterSetting(ip, enterpriseNumber.ToString(), modelString);
                    if (!string.IsNullOrWhiteSpace(printerCounterSetting.cid))
                    {
                        printersCounterSettings.Add(ip, printerCounterSetting);
                    }
                    else
                    {
                        result.Add("DeviceStatus", "-1");
                        result.Add("Exception", "Get oid value failed.");
                        return result;
                    }
                }

                //status
                var oidStatus = new[] { printerCounterSetting.oid_status };
                // Both OIDs come from the cached setting, so a wrong or stale setting needs
                // RefreshPrintersCounterSetting before results change.
                var statusRootOid = printerCounterSetting.oid_status_description_root;

                //alerts
                //"1.3.6.1.2.1.43.18.1.1.2" alerts_severity_level
                //"1.3.6.1.2.1.43.18.1.1.3" alerts_training_level
                //"1.3.6.1.2.1.43.18.1.1.4" alerts_group
                //"1.3.6.1.2.1.43.18.1.1.5" alerts_group_index
                //"1.3.6.1.2.1.43.18.1.1.6" alerts_location
                //"1.3.6.1.2.1.43.18.1.1.7" alerts_code
                //"1.3.6.1.2.1.43.18.1.1.8" alerts_description
                //"1.3.6.1.2.1.43.18.1.1.9" alerts_time

                //Get Device status
                var statusDictionary = GetOidValue2BySimpleSnmp(ip, oidStatus, version);
                // A null map means SimpleSnmp was invalid or got no reply. The table then holds
                // only SnmpError, with no DeviceStatus key, and the alert list stays empty.
                if (statusDictionary == null) //Not respond
                {
                    result.Add("SnmpError", "No response received from SNMP agent.");
                    return result;
                }

                // One OID was requested, so this loop adds at most one value under "DeviceStatus";
                // an empty reply leaves the key absent.
                foreach (var statusVal in statusDictionary)
                {
                    result.Add("DeviceStatus", statusVal.Value.ToString());
                }

                //Get Status description & backup informations
                var statusAllDictionary = GetSubTreeAsnTypeValuesByVer1(ip, statusRootOid, 161);
                // The status subtree walk always uses version 1 and port 161, whatever version was
                // passed in. A failed walk returns null, and the table then keeps just
                // DeviceStatus.
                if (statusAllDictionary == null)
                {
                    return result;
                }
                foreach (var statusVal in statusAllDictionary)
                {
                    // Keys already present, such as "DeviceStatus", are not overwritten, which
                    // also keeps Hashtable.Add from throwing on a repeated key.
                    if (!result.ContainsKey(statusVal.Key.ToString()))
                    {
                        var valString = "";
                        var valAsnType = statusVal.Value;
                        // Octet strings that the library flags as hex are decoded byte by byte
                        // through HpStringToUtf8, and plain octet strings are used as they are.
                        // Time ticks become their Milliseconds reading, and every other type uses
                        // its own ToString.
                        if (valAsnType.Type == SnmpConstants.SMI_STRING)
                        {
                            var tempOctetString = (OctetString)valAsnType;
                            if (tempOctetString.IsHex)
                            {
                                valString = HpStringToUtf8(tempOctetString.ToHexString());
                            }
                            else
                            {
                                valString = tempOctetString.ToString();
                            }
                        }
                        else if (valAsnType.Type == SnmpConstants.SMI_TIMETICKS)
                        {
                            valString = ((TimeTicks)valAsnType).Milliseconds.ToString();
                        }
                        else
                        {
                            valString = statusVal.Value.ToString();
                        }

                        result.Add(statusVal.Key.ToString(), valString);
                    }
                }
                //Get Alerts information
                const string alertsRootOid = "1.3.6.1.2.1.43.18.1.1";
                // The alerts table is walked the same way, and its raw values are grouped into
                // Alerts entities by row below.
                var alertsValuesDictionary = GetSubTreeAsnTypeValuesByVer1(ip, alertsRootOid, 161);

                //Convert Alerts Info Dictionary to Alerts Entity List
                alertsList = ConvertAlertsDictionaryToAlertsEntityList(alertsValuesDictionary);
            }
            catch (Exception ex)
            {
                // Any exception from the steps above ends the report with its message under
                // "Exception". Entries added before the throw stay in the table, and alertsList
                // keeps whatever it already held.
                result.Add("Exception", ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Convert the alerts (Dictionary<Oid, AsnType>) to alerts (Entity List).
        /// </summary>
        /// <param name="alertsValuesDictionary">The alerts (Dictionary<Oid, AsnType>).</param>
        /// <returns>The alerts (Entity List).</returns>
        private static List<Alerts> ConvertAlertsDictionaryToAlertsEntityList(Dictionary<Oid, AsnType> alertsValuesDictionary)
        {
            // Alerts child OID
            const string alertsSeverityLevelRootOid = "1.3.6.1.2.1.43.18.1.1.2";
            // Each root is one column of the alerts table. A value's OID is its column root
            // followed by the row index, and that index is what ties the columns of one alert
            // together.
            const string alertsTrainingLevelRootOid = "1.3.6.1.2.1.43.18.1.1.3";
            const string alertsGroupRootOid = "1.3.6.1.2.1.43.18.1.1.4";
            const string alertsGroupIndexRootOid = "1.3.6.1.2.1.43.18.1.1.5";
            const string alertsLocationRootOid = "1.3.6.1.2.1.43.18.1.1.6";
            const string alertsCodeRootOid = "1.3.6.1.2.1.43.18.1.1.7";
            const string alertsDescriptionRootOid = "1.3.6.1.2.1.43.18.1.1.8";
            const string alertsTimeRootOid = "1.3.6.1.2.1.43.18.1.1.9";

            var alertsList = new List<Alerts>();
            // Each walked value is first turned into text the same way GetPrinterStatus does for
            // status values, then stored into one field of the entity for its row.
            foreach (var alertsVal in alertsValuesDictionary)
            {
                var alertOid = alertsVal.Key.ToString();
                var alertValString = "";
                var valAsnType = alertsVal.Value;
                if (valAsnType.Type == SnmpConstants.SMI_STRING)
                {
                    var tempOctetString = (OctetString)valAsnType;
                    if (tempOctetString.IsHex)
                    {
                        alertValString = HpStringToUtf8(tempOctetString.ToHexString());
                    }
                    else
                    {
                        alertValString = tempOctetString.ToString();
                    }
                }
                else if (valAsnType.Type == SnmpConstants.SMI_TIMETICKS)
                {
                    alertValString = ((TimeTicks)valAsnType).Milliseconds.ToString();
                }
                else
                {
                    alertValString = alertsVal.Value.ToString();
                }

                // The suffix is the OID with the column root cut out. Example:
                // "1.3.6.1.2.1.43.18.1.1.7.1.5" contains the code root, so Replace leaves ".1.5".
                // An OID under none of the eight roots keeps the empty suffix, so all such values
                // land in one shared entity.
                var alertOidSuffix = "";
                if (alertOid.Contains(alertsSeverityLevelRootOid))
                {
                    alertOidSuffix = alertOid.Replace(alertsSeverityLevelRootOid, "");
                }
                if (alertOid.Contains(alertsTrainingLevelRootOid))
                {
                    alertOidSuffix = alertOid.Replace(alertsTrainingLevelRootOid, "");
                }
                if (alertOid.Contains(alertsGroupRootOid))
                {
                    alertOidSuffix = alertOid.Replace(alertsGroupRootOid, "");
                }
                if (alertOid.Contains(alertsGroupIndexRootOid))
                {
                    alertOidSuffix = alertOid.Replace(alertsGroupIndexRootOid, "");
                }
                if (alertOid.Contains(alertsLocationRootOid))
                {
                    alertOidSuffix = alertOid.Replace(alertsLocationRootOid, "");
                }
                if (alertOid.Contains(alertsCodeRootOid))
                {
                    alertOidSuffix = alertOid.Replace(alertsCodeRootOid, "");
                }
                if (alertOid.Contains(alertsDescriptionRootOid))
                {
                    alertOidSuffix = alertOid.Replace(alertsDescriptionRootOid, "");
                }
                if (alertOid.Contains(alertsTimeRootOid))
                {
                    alertOidSuffix = alertOid.Replace(alertsTimeRootOid, "");
                }

                var alert = new Alerts();
                alert.Oid = alertOidSuffix;
                // An entity already holding this suffix is taken out and reused, so the eight
                // columns of one row fill a single Alerts object. The break right after Remove
                // keeps the foreach from continuing over a changed list. The entity is re-added at
                // the end, so list order follows the last column seen for each row.
                foreach (var srcAlert in alertsList)
                {
                    if (srcAlert.Oid == alert.Oid)
                    {
                        alert = srcAlert;
                        alertsList.Remove(srcAlert);
                        break;
                    }
                }

                // A value that does not parse as an integer leaves the field at its previous
                // value, because the conversion exception is swallowed; the same holds for each
                // numeric column below.
                if (alertOid.Contains(alertsSeverityLevelRootOid))
                {
                    try
                    {
                        alert.AlertSeverityLevel = Convert.ToInt32(alertValString);
                    }
                    catch
                    {
                        // ignored
                    }
                }
                if (alertOid.Contains(alertsTrainingLevelRootOid))
                {
                    try
                    {
                        alert.AlertTrainingLevel = Convert.ToInt32(alertValString);
                    }
                    catch
                    {
                        // ignored
                    }
                }
                if (alertOid.Contains(alertsGroupRootOid))
                {
                    try
                    {
                        alert.AlertGroup = Convert.ToInt32(alertValString);
                    }
                    catch
                    {
                        // ignored
                    }
                }
                if (alertOid.Contains(alertsGroupIndexRootOid))
                {
                    try
                    {
                        alert.AlertGroupIndex = Convert.ToInt32(alertValString);
                    }
                    catch
                    {
                        // ignored
                    }
                }
                if (alertOid.Contains(alertsLocationRootOid))
                {
                    try
                    {
                        alert.AlertLocation = Convert.ToInt32(alertValString);
                    }
                    catch
                    {
                        // ignored
                    }
                }
                if (alertOid.Contains(alertsCodeRootOid))
                {
                    try
                    {
                        alert.AlertCode = Convert.ToInt32(alertValString);
                    }
                    catch
                    {
                        // ignored
                    }
                }
                if (alertOid.Contains(alertsDescriptionRootOid))
                {
                    try
                    {
                        // The description is stored as the decoded text, so hex octets have
                        // already passed through HpStringToUtf8.
                        alert.AlertDescription = alertValString;
                    }
                    catch
                    {
                        // ignored
                    }
                }
                if (alertOid.Contains(alertsTimeRootOid))
                {
                    try
                    {
                        // The time column was turned into its Milliseconds text above, so it is
                        // parsed back as a 64-bit number.
                        alert.AlertTime = Convert.ToInt64(alertValString);
                    }
                    catch
                    {
                        // ignored
                    }
                }
                alertsList.Add(alert);
            }

            // Labels are filled only after every row is merged, so each entity is explained once
            // with all its numbers in place.
            ExplainAlerts(alertsList);
            return alertsList;
        }

        /// <summary>
        /// Explain the alerts list.
        /// </summary>
        /// <param name="listAlerts">The alerts list.</param>
        public static void ExplainAlerts(List<Alerts> listAlerts)
        {
            // Fills four label strings on each alert in place: severity, training level, group and
            // code. Group index and location are left as plain numbers.
            foreach (var alert in listAlerts)
            {
                ExplainAlertSeverityLevel(alert);
                ExplainAlertTrainingLevel(alert);
                ExplainAlertGroup(alert);
                ExplainAlertCode(alert);
            }
        }

        /// <summary>
        /// Explain the alert severity level
        /// </summary>
        private static void ExplainAlertSeverityLevel(Alerts alert)
        {
            // Listed values get a "name (n)" label; any other value, such as 2, becomes just its
            // digits, e.g. "2".
            switch (alert.AlertSeverityLevel)
            {
                case 1:
                    alert.AlertSeverityLevelString = "other (1)";
                    break;
                case 3:
                    alert.AlertSeverityLevelString = "critical (3)";
                    break;
                case 4:
                    alert.AlertSeverityLevelString = "warning (4)";
                    break;
                default:
                    alert.AlertSeverityLevelString = string.Format("{0}", alert.AlertSeverityLevel);
                    break;
            }
        }

        /// <summary>
        /// Explain the alert training level
        /// </summary>
        private static void ExplainAlertTrainingLevel(Alerts alert)
        {
            // Values 1 to 6 all have names; anything else, e.g. 7, becomes "7".
            switch (alert.AlertTrainingLevel)
            {
                case 1:
                    alert.AlertTrainingLevelString = "other (1)";
                    break;
                case 2:
                    alert.AlertTrainingLevelString = "unknown (2)";
                    break;
                case 3:
                    alert.AlertTrainingLevelString = "untrained (3)";
                    break;
                case 4:
                    alert.AlertTrainingLevelString = "trained (4)";
                    break;
                case 5:
                    alert.AlertTrainingLevelString = "fieldService (5)";
                    break;
                case 6:
                    alert.AlertTrainingLevelString = "management (6)";
                    break;
                default:
                    alert.AlertTrainingLevelString = string.Format("{0}", alert.AlertTrainingLevel);
                    break;
            }
        }

        /// <summary>
        /// Explain the alert group
        /// </summary>
        private static void ExplainAlertGroup(Alerts alert)
        {
            // Values 1 and 3 to 17 have names; 2 and anything outside that range fall to the
            // default, so 2 gives "2".
            switch (alert.AlertGroup)
            {
                case 1:
                    alert.AlertGroupString = "other (1)";
                    break;
                case 3:
                    alert.AlertGroupString = "hostResourcesMIBStorageTable (3)";
                    break;
                case 4:
                    alert.AlertGroupString = "hostResourcesMIBDeviceTable (4)";
                    break;
                case 5:
                    alert.AlertGroupString = "generalPrinter (5)";
                    break;
                case 6:
                    alert.AlertGroupString = "cover (6)";
                    break;
                case 7:
                    alert.AlertGroupString = "localization (7)";
                    break;
                case 8:
                    alert.AlertGroupString = "input (8)";
                    break;
                case 9:
                    alert.AlertGroupString = "output (9)";
                    break;
                case 10:
                    alert.AlertGroupString = "marker (10)";
                    break;
                case 11:
                    alert.AlertGroupString = "markerSupplies (11)";
                    break;
                case 12:
                    alert.AlertGroupString = "markerColorant (12)";
                    break;
                case 13:
                    alert.AlertGroupString = "mediaPath (13)";
                    break;
                case 14:
                    alert.AlertGroupString = "channel (14)";
                    break;
                case 15:
                    alert.AlertGroupString = "interpreter (15)";
                    break;
                case 16:
                    alert.AlertGroupString = "consoleDisplayBuffer (16)";
                    break;
                case 17:
                    alert.AlertGroupString = "consoleLights (17)";
                    break;
                default:
                    alert.AlertGroupString = string.Format("{0}", alert.AlertGroup);
                    break;
            }
        }

        /// <summary>
        /// Explain the alert code
        /// </summary>
        private static void ExplainAlertCode(Alerts alert)
        {
            // Named codes are the low values 1 to 8 plus blocks in the 500s, 800s, 900s, 1000s,
            // 1100s, 1300s and 1500s. For example, 1101 gives "markerTonerEmpty (1101)", while an
            // unlisted 9999 gives "9999".
            switch (alert.AlertCode)
            {
                case 1:
                    alert.AlertCodeString = "other (1)";
                    break;
                case 2:
                    alert.AlertCodeString = "unknown (2)";
                    break;
                case 3:
                    alert.AlertCodeString = "coverOpen (3)";
                    break;
                case 4:
                    alert.AlertCodeString = "coverClosed (4)";
                    break;
                case 5:
                    alert.AlertCodeString = "interlockOpen (5)";
                    break;
                case 6:
                    alert.AlertCodeString = "interlockClosed (6)";
                    break;
                case 7:
                    alert.AlertCodeString = "configurationChange (7)";
                    break;
                case 8:
                    alert.AlertCodeString = "jam (8)";
                    break;
                case 501:
                    alert.AlertCodeString = "doorOpen (501)";
                    break;
                case 502:
                    alert.AlertCodeString = "doorClosed (502)";
                    break;
                case 503:
                    alert.AlertCodeString = "powerUp (503)";
                    break;
                case 504:
                    alert.AlertCodeString = "powerDown (504)";
                    break;
                case 801:
                    alert.AlertCodeString = "inputMediaTrayMissing (801)";
                    break;
                case 802:
                    alert.AlertCodeString = "inputMediaSizeChange (802)";
                    break;
                case 803:
                    alert.AlertCodeString = "inputMediaWeightChange (803)";
                    break;
                case 804:
                    alert.AlertCodeString = "inputMediaTypeChange (804)";
                    break;
                case 805:
                    alert.AlertCodeString = "inputMediaColorChange (805)";
                    break;
                case 806:
                    alert.AlertCodeString = "inputMediaFormPartsChange (806)";
                    break;
                case 807:
                    alert.AlertCodeString = "inputMediaSupplyLow (807)";
                    break;
                case 808:
                    alert.AlertCodeString = "inputMediaSupplyEmpty (808)";
                    break;
                case 901:
                    alert.AlertCodeString = "outputMediaTrayMissing (901)";
                    break;
                case 902:
                    alert.AlertCodeString = "outputMediaTrayAlmostFull (902)";
                    break;
                case 903:
                    alert.AlertCodeString = "outputMediaTrayFull (903)";
                    break;
                case 1001:
                    alert.AlertCodeString = "markerFuserUnderTemperature (1001)";
                    break;
                case 1002:
                    alert.AlertCodeString = "markerFuserOverTemperature (1002)";
                    break;
                case 1101:
                    alert.AlertCodeString = "markerTonerEmpty (1101)";
                    break;
                case 1102:
                    alert.AlertCodeString = "markerInkEmpty (1102)";
                    break;
                case 1103:
                    alert.AlertCodeString = "markerPrintRibbonEmpty (1103)";
                    break;
                case 1104:
                    alert.AlertCodeString = "markerTonerAlmostEmpty (1104)";
                    break;
                case 1105:
                    alert.AlertCodeString = "markerInkAlmostEmpty (1105)";
                    break;
                case 1106:
                    alert.AlertCodeString = "markerPrintRibbonAlmostEmpty (1106)";
                    break;
                case 1107:
                    alert.AlertCodeString = "markerWasteTonerReceptacleAlmostFull (1107)";
                    break;
                case 1108:
                    alert.AlertCodeString = "markerWasteInkReceptacleAlmostFull (1108)";
                    break;
                case 1109:
                    alert.AlertCodeString = "markerWasteTonerReceptacleFull (1109)";
                    break;
                case 1110:
                    alert.AlertCodeString = "markerWasteInkReceptacleFull (1110)";
                    break;
                case 1111:
                    alert.AlertCodeString = "markerOpcLifeAlmostOver (1111)";
                    break;
                case 1112:
                    alert.AlertCodeString = "markerOpcLifeOver (1112)";
                    break;
                case 1113:
                    alert.AlertCodeString = "markerDeveloperAlmostEmpty (1113)";
                    break;
                case 1114:
                    alert.AlertCodeString = "markerDeveloperEmpty (1114)";
                    break;
                case 1301:
                    alert.AlertCodeString = "mediaPathMediaTrayMissing (1301)";
                    break;
                case 1302:
                    alert.AlertCodeString = "mediaPathMediaTrayAlmostFull (1302)";
                    break;
                case 1303:
                    alert.AlertCodeString = "mediaPathMediaTrayFull (1303)";
                    break;
                case 1501:
                    alert.AlertCodeString = "interpreterMemoryIncrease (1501)";
                    break;
                case 1502:
                    alert.AlertCodeString = "interpreterMemoryDecrease (1502)";
                    break;
                case 1503:
                    alert.AlertCodeString = "interpreterCartridgeAdded (1503)";
                    break;
                case 1504:
                    alert.AlertCodeString = "interpreterCartridgeDeleted (1504)";
                    break;
                case 1505:
                    alert.AlertCodeString = "interpreterResourceAdded (1505)";
                    break;
                case 1506:
                    alert.AlertCodeString = "interpreterResourceDeleted (1506)";
                    break;
                case 1507:
                    alert.AlertCodeString = "interpreterResourceUnavailable (1507)";
                    break;
                default:
                    alert.AlertCodeString = string.Format("{0}", alert.AlertCode);
                    break;
            }
        }

        /// <summary>
        /// Find alert by Alert.
        /// </summary>
        /// <param name="srcAlertsList">The list that you need to search.</param>
        /// <param name="alert">The alert which you want to search in the list.</param>
        private static void FindAlerts(List<Alerts> srcAlertsList, Alerts alert)
        {
            foreach (var srcAlert in srcAlertsList)
            {
                if (srcAlert.Oid == alert.Oid)
                {
                    alert = srcAlert;
                    return;
                }
            }
        }
        #endregion

        #region Printer informations

        /// <summary>
        /// Judge the IP is online.
        /// </summary>
        public static bool PingPrinter(string ip)
        {
            // Returns true only for a Success reply within 500 ms. A timeout, an unreachable host
            // or a bad address all give false, and any exception from Ping is turned into false by
            // the catch.
            var result = false;
            try
            {
                var pingSender = new Ping();
                var options = new PingOptions();

                // Use the default Ttl value which is 128,
                // but change the fragmentation behavior.
                options.DontFragment = true;

                // Create a buffer of data to be transmitted.
                const string data = "Test Data!";
                // The payload is the ten ASCII bytes of the text above; with DontFragment set, the
                // echo is sent unfragmented.
                var buffer = Encoding.ASCII.GetBytes(data);
                const int timeout = 500;
                // Send blocks the calling thread for up to the 500 ms timeout.
                var reply = pingSender.Send(ip, timeout, buffer, options);
                if (reply.Status == IPStatus.Success)
                {
                    result = true;
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Get printer enterprise number
        /// </summary>
        public static int GetEnterpriseNumber(string ip, SnmpVersion version = SnmpVersion.Ver1)
        {
            // -1 means SimpleSnmp reported the target invalid or no reply came; 0 means a reply
            // arrived but no number could be read from it. Callers pass the result as text to
            // CounterSettingHelper, so "-1" and "0" reach it as well.
            var snmp = new SimpleSnmp(ip, SnmpCommunity);

            if (!snmp.Valid)
            {
                //not reachable
                return -1;
            }

            var oids = new string[] { "1.3.6.1.2.1.1.2.0" };
            var result = GetOidValue2BySimpleSnmp(ip, oids, version);
            var enterpriseNumber = 0;
            if (result == null)
            {
                return -1;
            }

            // Only one OID is requested, so the loop sees at most that one entry; the string
            // overload below does the parsing.
            foreach (var item in result)
            {
                enterpriseNumber = GetEnterpriseNumber(item.Key, item.Value.ToString());
                if (enterpriseNumber != 0)
                {
                    break;
                }
            }

            return enterpriseNumber;
        }

        /// <summary>
        ///     Get printer default enterprise number
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static int GetPrinterDefaultEnterpriseNumber(string ip, SnmpVersion version = SnmpVersion.Ver1)
        {
            // Runs the same steps as GetEnterpriseNumber(ip, version) and gives the same results,
            // -1 and 0 included.
            var snmp = new SimpleSnmp(ip, SnmpCommunity);

            if (!snmp.Valid)
            {
                //not reachable
                return -1;
            }

            var oids = new string[] { "1.3.6.1.2.1.1.2.0" };
            var result = GetOidValue2BySimpleSnmp(ip, oids, version);
            var enterpriseNumber = 0;
            if (result == null)
            {
                return -1;
            }
            foreach (var item in result)
            {
                enterpriseNumber = GetEnterpriseNumber(item.Key, item.Value.ToString());
                if (enterpriseNumber != 0)
                {
                    break;
                }
            }

            return enterpriseNumber;
        }

        /// <summary>
        /// According to the value of oid. Get enterprise number. 
        /// </summary>
        public static int GetEnterpriseNumber(string oid, string oidvalue)
        {
            // Only a reply to exactly this OID is parsed. Its dotted value is split and the
            // element at index 6 is read. Example: "1.3.6.1.4.1.42.7" splits into
            // 1,3,6,1,4,1,42,7, so the result is 42. Fewer than seven parts, non-numeric text
            // there, or a null value all throw inside the try and yield 0.
            int enterpriseNumber;
            if (string.IsNullOrEmpty(oid))
            {
                enterpriseNumber = 0;
            }
            else if ("1.3.6.1.2.1.1.2.0".Equals(oid))
            {
                try
                {
                    enterpriseNumber = int.Parse(oidvalue.Split('.')[6]);
                }
                catch
                {
                    enterpriseNumber = 0;
                }  
            }
            else
            {
                enterpriseNumber = 0;
            }

            return enterpriseNumber;
        }

        /// <summary>
        /// According to oid to judge the printer does whether support standard printer MIB
        /// </summary>
        /// <returns></returns>
        public static bool SupportsStandardPrinter(string oid)
        {
            // The trailing dot limits matches to OIDs strictly below the root:
            // "1.3.6.1.2.1.43.5.1" is true, while "1.3.6.1.2.1.43" itself and "1.3.6.1.2.1.430.1"
            // are false. Null or empty input is false.
            return !string.IsNullOrEmpty(oid) && oid.StartsWith("1.3.6.1.2.1.43.");
        }

        /// <summary>
        /// According to oid to judge the printer does whether support RFC1759 hr printer MIB
        /// </summary>
        /// <returns></returns>
        public static bool SupportsHrPrinterTable(string oid)
        {
            // Same prefix rule as SupportsStandardPrinter with a different root;
            // "1.3.6.1.2.1.25.3.5" without a further part is false.
            return !string.IsNullOrEmpty(oid) && oid.StartsWith("1.3.6.1.2.1.25.3.5.");
        }

        /// <summary>
        /// get printer sn
        /// </summary>
        public static string GetPrinterSn(string ip, SnmpVersion version = SnmpVersion.Ver1)
        {
            // Returns "" when no counter setting can be resolved, when no reply comes, or when the
            // reply holds no value. Otherwise the serial text is returned, decoded from hex for
            // one enterprise number.
            var modelString = GetPrinterDefaultModel(ip, version);
            var enterpriseNumber = GetEnterpriseNumber(ip, version);
            CounterSetting printerCounterSetting;
            if (!printersCounterSettings.TryGetValue(ip, out printerCounterSetting))
            {
                printerCounterSetting = CounterSettingHelper.GetPrinterCounterSetting(ip, enterpriseNumber.ToString(), modelString);
                if (!string.IsNullOrWhiteSpace(printerCounterSetting.cid))
                {
                    printersCounterSettings.Add(ip, printerCounterSetting);
                }
                else
                {
                    return "";
                }
            }

            //sn
            var oidsSn = new[] { printerCounterSetting.oid_sn };
            var resultSnOid = GetOidValue2BySimpleSnmp(ip, oidsSn, version);
            object valueSnOid = null;
            if (resultSnOid == null)
            {
                return "";
            }
            // Takes the first non-null value as an object; unlike the other getters, its text is
            // not checked for emptiness here.
            foreach (var sn in resultSnOid)
            {
                valueSnOid = sn.Value;
                if (valueSnOid != null)
                {
                    break;
                }
            }
            
            if (valueSnOid == null)
            {
                return "";
            }

            if (enterpriseNumber == 11)
            {
                //Hp printer, convert hex to string
                var snString = valueSnOid.ToString();
                // When the text begins with "01 15", those five characters are cut and the rest is
                // hex-decoded. Example: "01 15 41 42" becomes " 41 42", HexToBytes drops the
                // spaces and gives the bytes for "AB". A value without that start is returned as
                // it is.
                if (snString.StartsWith("01 15"))
                {
                    snString = snString.Substring(5);
                    return UnicodeToString(snString);
                }
                return snString;
            }
            return valueSnOid.ToString();
        }

        /// <summary>Convert a variable of any type to string. An empty string will be returned for
        /// variables that are not of a convertible type.
        ///
        /// If an asset tag is retrieved from hardware without any data, the value returned may be a
        /// byte[1] containing a null byte. This would end up being returned as an empty string and the
        /// printer asset tag would be updated with a null string.
        ///
        /// This function removes all trailing nulls (\0) from a string.
        ///
        /// Additionally, asset tags from many HP printers may contain non-printing/EOL characters at
        /// the end of the byte stream which is even more undesirable for asset tags.</summary>
        public static string StringFromBytes(
            object variable,
            bool bSkipAfterNonPrintableAscii = false)
        {
            // Strings come back unchanged and ints as their digits, and a DateTime uses the
            // sortable "s" pattern. A byte array is cleaned and decoded below, and null or any
            // other type gives null.
            string s;

            if (!(variable is string))
            {
                if (variable is int)
                {
                    s = variable.ToString();
                }
                else if (variable is DateTime)
                {
                    s = ((DateTime)variable).ToString("s");
                }
                else
                {
                    var ab = variable as byte[];
                    if (ab == null)
                    {
                        s = null;
                    }
                    else
                    {
                        // The prefix check runs only when at least two bytes exist, and it removes
                        // exactly those two bytes when either listed pair leads the array.
                        if (ab.Length >= 2)
                        {
                            //0xC0FA & 0x0115
                            if ((ab[0] == 0xFD && ab[1] == 0xE8)
                                || (ab[0] == 0x01 && ab[1] == 0x15))
                            {
                                ab = ab.Skip(2).ToArray();
                            }
                        }

                        // We skip everything after we hit a non-printable character,
                        // so that a partial asset tag within a fixed-width string can be returned.
                        if (bSkipAfterNonPrintableAscii)
                        {
                            // Skip mode keeps bytes 32 to 127 up to the first byte outside that
                            // range. Example: {0x41,0x42,0x00,0x43} gives "AB", and any byte above
                            // 127 also ends the text.
                            ab = ab.TakeWhile(c => ((c > 31) && (c <= 127))).ToArray();
                        }
                        else
                        {
                            // Filter mode drops control bytes below 32 and the byte 127, but keeps
                            // bytes above 127 so that multi-byte UTF-8 survives. Example:
                            // {0x41,0x42,0x00,0x43} gives "ABC".
                            ab = (from c in ab where ((c > 31) && (c != 127)) select c).ToArray();
                        }

                        // Trim removes whitespace left at either end after filtering, so a
                        // space-padded fixed-width field shrinks to its content.
                        s = Encoding.UTF8.GetString(ab).Trim();
                    }
                }
            }
            else
            {
                s = variable as string;
            }

            return s;
        }

        /// <summary>
        /// NOTE:: C# has no native support for converting between hex and binary string representations
        /// </summary>
        private static byte[] HexToBytes(string hexString)
        {
            // Spaces are removed first, so "4F 4B" and "4F4B" both give {0x4F,0x4B}. An odd digit
            // count returns an empty array, and a non-hex pair makes Convert.ToByte throw
            // FormatException, which the callers catch. Null input throws on Replace.
            hexString = hexString.Replace(" ", "");
            if (hexString.Length % 2 != 0)
            {
                return new byte[0];
            }

            // Each output byte takes two hex digits, so eight digits give four bytes, read from
            // positions 0, 2, 4 and 6.
            var returnBytes = new byte[hexString.Length / 2];
            for (var i = 0; i < returnBytes.Length; i++)
            {
                var hexVal = hexString.Substring(i * 2, 2);
                returnBytes[i] = Convert.ToByte(hexVal, 16);
            }

            return returnBytes;
        }

        /// <summary>
        /// unicode to string
        /// </summary>
        /// <param name="hexString">stand for \u5217 lump like that "FEFF4F536BB97EBF8BBE59078BA1528075286237673A52A167096CE8610F"</param>
        private static string UnicodeToString(string hexString)
        {
            // The hex digits are decoded as UTF-8 text. Empty or odd-length input, or any
            // exception, returns the input unchanged, so the caller always gets a string back when
            // it passed one in.
            try
            {
                var bytes = HexToBytes(hexString);
                if (bytes.Length == 0)
                {
                    return hexString;
                }

                return Encoding.UTF8.GetString(bytes);
            }
            catch
            {
                return hexString;
            }
        }

        /// <summary>
        /// NOTE:: C# has no native support for converting between hex and binary string representations
        /// </summary>
        /// <param name="oidValue">AED3C5D1E424440A160763000000007F5F707269</param>
        /// <param name="bSkipAfterNonPrintableAscii">true---skip after nonpritable ascii</param>
        private static string HpStringToUtf8(
            string oidValue,
            bool bSkipAfterNonPrintableAscii = false)
        {
            // Takes hex text and returns cleaned text, using the same prefix removal and byte
            // filters as the byte path of StringFromBytes. When decoding yields no bytes or
            // throws, null input included, the original text is returned. A null therefore comes
            // back as null, which GetFirmwareDate checks for.
            try
            {
                var bytes = HexToBytes(oidValue);
                if (bytes.Length == 0)
                {
                    return oidValue;
                }
                // The two-byte prefix is dropped only from the start, after decoding, so a
                // matching pair elsewhere in the value is kept.
                if (bytes.Length >= 2)
                {
                    //0xC0FA & 0x0115
                    if ((bytes[0] == 0xFD && bytes[1] == 0xE8)
                        || (bytes[0] == 0x01 && bytes[1] == 0x15))
                    {
                        bytes = bytes.Skip(2).ToArray();
                    }
                }
                // We skip everything after we hit a non-printable character,
                // so that a partial asset tag within a fixed-width string can be returned.
                if (bSkipAfterNonPrintableAscii)
                {
                    // As in StringFromBytes, skip mode stops at the first byte outside 32 to 127.
                    bytes = bytes.TakeWhile(c => ((c > 31) && (c <= 127))).ToArray();
                }
                else
                {
                    // As in StringFromBytes, filter mode keeps bytes above 127 and drops control
                    // bytes and 127.
                    bytes = (from c in bytes where ((c > 31) && (c != 127)) select c).ToArray();
                }
                return Encoding.UTF8.GetString(bytes).Trim();
            }
            catch
            {
                return oidValue;
            }
        }

        /// <summary>
        /// Get printer MAC
        /// </summary>
        public static string GetPrinterMac(string ip, SnmpVersion version = SnmpVersion.Ver1)
        {
            // Returns "" when no setting is resolved or no reply comes. Otherwise the first
            // non-empty value is returned with every space removed, so "12 34" becomes "1234".
            var modelString = GetPrinterDefaultModel(ip, version);
            var enterpriseNumber = GetEnterpriseNumber(ip, version);
            CounterSetting printerCounterSetting;
            if (!printersCounterSettings.TryGetValue(ip, out printerCounterSetting))
            {
                printerCounterSetting = CounterSettingHelper.GetPrinterCounterSetting(ip, enterpriseNumber.ToString(), modelString);
                if (!string.IsNullOrWhiteSpace(printerCounterSetting.cid))
                {
                    printersCounterSettings.Add(ip, printerCounterSetting);
                }
                else
                {
                    return "";
                }
            }

            //MAC
            var oidsMac = new[] { printerCounterSetting.oid_mac };
            var resultMacOid = GetOidValue2BySimpleSnmp(ip, oidsMac, version);
            var valueMacOid = "";
            if (resultMacOid == null)
            {
                return "";
            }
            foreach (var mac in resultMacOid)
            {
                // When every returned value is empty, the last one's text, "", is what gets
                // returned.
                valueMacOid = mac.Value.ToString();
                if (!string.IsNullOrEmpty(valueMacOid))
                {
                    break;
                }
            }

            return valueMacOid.Replace(" ", "");
        }

        /// <summary>
        /// Get printer model
        /// </summary>
        public static string GetPrinterModel(string ip, SnmpVersion version = SnmpVersion.Ver1)
        {
            // Uses the same cache steps as the other getters and returns the first non-empty value
            // of the setting's model OID, or "" when nothing is found.
            var modelString = GetPrinterDefaultModel(ip, version);
            var enterpriseNumber = GetEnterpriseNumber(ip, version);
            CounterSetting printerCounterSetting;
            if (!printersCounterSettings.TryGetValue(ip, out printerCounterSetting))
            {
                printerCounterSetting = CounterSettingHelper.GetPrinterCounterSetting(ip, enterpriseNumber.ToString(), modelString);
                if (!string.IsNullOrWhiteSpace(printerCounterSetting.cid))
                {
                    printersCounterSettings.Add(ip, printerCounterSetting);
                }
                else
                {
                    return "";
                }
            }

            //model             
            var oidsModel = new[] { printerCounterSetting.oid_model };
            var resultModelOid = GetOidValue2BySimpleSnmp(ip, oidsModel, version);
            var valueModelOid = "";
            if (resultModelOid == null)
            {
                return "";
            }
            foreach (var model in resultModelOid)
            {
                valueModelOid = model.Value.ToString();
                if (!string.IsNullOrEmpty(valueModelOid))
                {
                    break;
                }
            }

            return valueModelOid;
        }

        /// <summary>
        /// Get printer default model
        /// </summary>
        public static string GetPrinterDefaultModel(string ip, SnmpVersion version = SnmpVersion.Ver1)
        {
            // Both OIDs go out in one request, and the first non-empty value in result order is
            // returned, or "" when SimpleSnmp is invalid or no reply comes. It needs no counter
            // setting, so the other getters can call it before their cache lookup.
            var oidsModel = new[] { "1.3.6.1.2.1.25.3.2.1.3.1", "1.3.6.1.2.1.1.1.0" };
            var resultModelOid = GetOidValue2BySimpleSnmp(ip, oidsModel, version);
            var valueModelOid = "";
            if (resultModelOid == null)
            {
                return "";
            }
            foreach (var model in resultModelOid)
            {
                valueModelOid = model.Value.ToString();
                if (!string.IsNullOrEmpty(valueModelOid))
                {
                    break;
                }
            }

            return valueModelOid;
        }

        /// <summary>
        /// Get printer output
        /// </summary>
        public static string GetPrinterOutput(string ip, SnmpVersion version = SnmpVersion.Ver1)
        {
            // Falls back to "1" rather than "" when no setting is resolved or no reply comes; a
            // reply whose values are all empty still yields "".
            var modelString = GetPrinterDefaultModel(ip, version);
            var enterpriseNumber = GetEnterpriseNumber(ip, version);
            CounterSetting printerCounterSetting;
            if (!printersCounterSettings.TryGetValue(ip, out printerCounterSetting))
            {
                printerCounterSetting = CounterSettingHelper.GetPrinterCounterSetting(ip, enterpriseNumber.ToString(), modelString);
                if (!string.IsNullOrWhiteSpace(printerCounterSetting.cid))
                {
                    printersCounterSettings.Add(ip, printerCounterSetting);
                }
                else
                {
                    return "1";
                }                
            }

            //output              
            var oidsOutput = new[] { printerCounterSetting.oid_output };
            var resultOutputOid = GetOidValue2BySimpleSnmp(ip, oidsOutput, version);
            // "1" is the starting value, but the loop overwrites it with each value's text,
            // including an empty one.
            var valueOutputOid = "1";
            if (resultOutputOid == null)
            {
                return "1";
            }
            foreach (var output in resultOutputOid)
            {
                valueOutputOid = output.Value.ToString();
                if (!string.IsNullOrEmpty(valueOutputOid))
                {
                    break;
                }
            }

            return valueOutputOid;
        }

        /// <summary>
        /// Get printer name
        /// </summary>
        public static string GetPrinterName(string ip, SnmpVersion version = SnmpVersion.Ver1)
        {
            // Returns the first non-empty value of the setting's name OID, or "" when no setting,
            // reply or value is found.
            var modelString = GetPrinterDefaultModel(ip, version);
            var enterpriseNumber = GetEnterpriseNumber(ip, version);
            CounterSetting printerCounterSetting;
            if (!printersCounterSettings.TryGetValue(ip, out printerCounterSetting))
            {
                printerCounterSetting = CounterSettingHelper.GetPrinterCounterSetting(ip, enterpriseNumber.ToString(), modelString);
                if (!string.IsNullOrWhiteSpace(printerCounterSetting.cid))
                {
                    printersCounterSettings.Add(ip, printerCounterSetting);
                }
                else
                {
                    return "";
                }
            }

            //name
            var oidsName = new[] { printerCounterSetting.oid_name };
            var resultNameOid = GetOidValue2BySimpleSnmp(ip, oidsName, version);
            if (resultNameOid == null)
            {
                return "";
            }

            var value = "";
            foreach (var item in resultNameOid)
            {
                value = item.Value.ToString();
                if (!string.IsNullOrEmpty(value))
                {
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// Get printer manufacturer information
        /// </summary>
        public static string GetPrinterManufacturer(string ip, SnmpVersion version = SnmpVersion.Ver1)
        {
            // Returns the first non-empty value of the setting's manufacturer OID, or "" when no
            // setting, reply or value is found.
            var modelString = GetPrinterDefaultModel(ip, version);
            var enterpriseNumber = GetEnterpriseNumber(ip, version);
            CounterSetting printerCounterSetting;
            if (!printersCounterSettings.TryGetValue(ip, out printerCounterSetting))
            {
                printerCounterSetting = CounterSettingHelper.GetPrinterCounterSetting(ip, enterpriseNumber.ToString(), modelString);
                if (!string.IsNullOrWhiteSpace(printerCounterSetting.cid))
                {
                    printersCounterSettings.Add(ip, printerCounterSetting);
                }
                else
                {
                    return "";
                }
            }

            var result = "";
            var oidsManufacturer = new[] { printerCounterSetting.oid_manufacturer };
            var resultManufacturer = GetOidValue2BySimpleSnmp(ip, oidsManufacturer, version);
            if (resultManufacturer == null)
            {
                return result;
            }

            foreach (var manufacturer in resultManufacturer)
            {
                result = manufacturer.Value.ToString();
                if (!string.IsNullOrEmpty(result))
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Get printer total pages
        /// </summary>
        public static string GetPrinterTotal(string ip, SnmpVersion version = SnmpVersion.Ver1)
        {
            // Returns the counter's text as read, without parsing, so a non-numeric reply passes
            // through unchanged; "" covers every failure.
            var modelString = GetPrinterDefaultModel(ip, version);
            var enterpriseNumber = GetEnterpriseNumber(ip, version);
            CounterSetting printerCounterSetting;
            if (!printersCounterSettings.TryGetValue(ip, out printerCounterSetting))
            {
                printerCounterSetting = CounterSettingHelper.GetPrinterCounterSetting(ip, enterpriseNumber.ToString(), modelString);
                if (!string.IsNullOrWhiteSpace(printerCounterSetting.cid))
                {
                    printersCounterSettings.Add(ip, printerCounterSetting);
                }
                else
                {
                    return "";
                }
            }

            var result = "";
            var oidsTotal = new[] { printerCounterSetting.oid_total };
            var resultTotal = GetOidValue2BySimpleSnmp(ip, oidsTotal, version);
            if (resultTotal == null)
            {
                return result;
            }

            foreach (var total in resultTotal)
            {
                result = total.Value.ToString();
                if (!string.IsNullOrEmpty(result))
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Get printer BW (black & white) number
        /// per page size is A4, A3, Letter, Legal
        /// </summary>
        /// <param name="ip">ip address</param>
        /// <param name="totalBwCopy">total bw of Copy -- out param</param>
        /// <param name="totalBwPrint">total bw of Print -- out param</param>
        /// <param name="version">SnmpVersion</param>
        /// <returns>Total page number containes copy pages and print pages.</returns>
        public static string GetPrinterTotalBw(string ip, out string totalBwCopy, out string totalBwPrint, SnmpVersion version = SnmpVersion.Ver1)
        {
            // The out parameters are set to "" first so that they are assigned on every return
            // path; the early return leaves both as "" and returns "".
            totalBwCopy = totalBwPrint = "";

            var modelString = GetPrinterDefaultModel(ip, version);
            var enterpriseNumber = GetEnterpriseNumber(ip, version);
            CounterSetting printerCounterSetting;
            if (!printersCounterSettings.TryGetValue(ip, out printerCounterSetting))
            {
                printerCounterSetting = CounterSettingHelper.GetPrinterCounterSetting(ip, enterpriseNumber.ToString(), modelString);
                if (!string.IsNullOrWhiteSpace(printerCounterSetting.cid))
                {
                    printersCounterSettings.Add(ip, printerCounterSetting);
                }
                else
                {
                    return "";
                }
            }

            // An empty OID in the setting skips that read and leaves its count at 0, so a printer
            // without a copy counter reports only print pages.
            var oidCopyBw = printerCounterSetting.oid_copy_bw;
            var oidPrintBw = printerCounterSetting.oid_print_bw;
            var oidTotalBw = printerCounterSetting.oid_total_bw;

            var bwCopy = 0;
            var bwPrint = 0;
            var totalBw = 0;
            // A failed read returns "", and int.TryParse fails on it, so an unreachable or
            // non-numeric counter counts as 0.
            if ((!string.IsNullOrEmpty(oidCopyBw)) && (!int.TryParse(GetOidValue2BySimpleSnmp(ip, oidCopyBw, version), out bwCopy)))
            {
                bwCopy = 0;
            }

            if ((!string.IsNullOrEmpty(oidPrintBw)) && (!int.TryParse(GetOidValue2BySimpleSnmp(ip, oidPrintBw, version), out bwPrint)))
            {
                bwPrint = 0;
            }

            if ((!string.IsNullOrEmpty(oidTotalBw)) && (!int.TryParse(GetOidValue2BySimpleSnmp(ip, oidTotalBw, version), out totalBw)))
            {
                totalBw = 0;
            }

            // When the total OID is missing, unreadable or reads 0, the total becomes the sum of
            // the parts. Example: copy 120 and print 380 with no total OID give "500", while a
            // total OID reading 900 wins over the sum.
            if (totalBw == 0)
            {
                totalBw = bwCopy + bwPrint;
            }
            totalBwCopy = bwCopy.ToString();
            totalBwPrint = bwPrint.ToString();

            return totalBw.ToString();
        }

        /// <summary>
        /// Get printer Color number
        /// per page size is A4, A3, Letter, Legal
        /// </summary>
        /// <param name="ip">ip address</param>
        /// <param name="totalColorCopy">total color of copy -- out param</param>
        /// <param name="totalColorPrint">total color of print -- out param</param>
        /// <param name="version">SnmpVersion</param>
        /// <returns>Total page number containes copy pages and print pages.</returns>
        public static string GetPrinterTotalColor(string ip, out string totalColorCopy, out string totalColorPrint, SnmpVersion version = SnmpVersion.Ver1)
        {
            // Works like GetPrinterTotalBw with the setting's colour OIDs: each missing or
            // unreadable part counts as 0, and the sum stands in for a missing or zero total.
            totalColorCopy = totalColorPrint = "";
            var modelString = GetPrinterDefaultModel(ip, version);
            var enterpriseNumber = GetEnterpriseNumber(ip, version);
            CounterSetting printerCounterSetting;
            if (!printersCounterSettings.TryGetValue(ip, out printerCounterSetting))
            {
                printerCounterSetting = CounterSettingHelper.GetPrinterCounterSetting(ip, enterpriseNumber.ToString(), modelString);
                if (!string.IsNullOrWhiteSpace(printerCounterSetting.cid))
                {
                    printersCounterSettings.Add(ip, printerCounterSetting);
                }
                else
                {
                    return "";
                }
            }

            var oidCopyColor = printerCounterSetting.oid_copy_color;
            var oidPrintColor = printerCounterSetting.oid_print_color;
            var oidTotalColor = printerCounterSetting.oid_total_color;

            var colorCopy = 0;
            var colorPrint = 0;
            var totalColor = 0;
            if ((!string.IsNullOrEmpty(oidCopyColor))
                && (!int.TryParse(GetOidValue2BySimpleSnmp(ip, oidCopyColor, version), out colorCopy)))
            {
                colorCopy = 0;
            }

            if ((!string.IsNullOrEmpty(oidPrintColor))
                && (!int.TryParse(GetOidValue2BySimpleSnmp(ip, oidPrintColor, version), out colorPrint)))
            {
                colorPrint = 0;
            }

            if ((!string.IsNullOrEmpty(oidTotalColor))
                && (!int.TryParse(GetOidValue2BySimpleSnmp(ip, oidTotalColor, version), out totalColor)))
            {
                totalColor = 0;
            }

            // Example: copy 40 and print 60 with a total OID reading 0 give "100".
            if (totalColor == 0)
            {
                totalColor = colorCopy + colorPrint;
            }
            totalColorPrint = colorPrint.ToString();
            totalColorCopy = colorCopy.ToString();

            return totalColor.ToString();
        }

        /// <summary>
        /// Get printer toner percentage
        /// </summary>
        public static void GetPrinterConsumables(string ip, out string cyanPercent, out string magentaPercent, out string yellowPercent, out string blackPercent, SnmpVersion version = SnmpVersion.Ver1)
        {
            // All four results start as "0". They stay "0" when no setting is resolved or the walk
            // finds nothing, but become "" when any of the three batched reads below fails.
            blackPercent = cyanPercent = magentaPercent = yellowPercent = "0";
            var modelString = GetPrinterDefaultModel(ip, version);
            var enterpriseNumber = GetEnterpriseNumber(ip, version);
            CounterSetting printerCounterSetting;
            if (!printersCounterSettings.TryGetValue(ip, out printerCounterSetting))
            {
                printerCounterSetting = CounterSettingHelper.GetPrinterCounterSetting(ip, enterpriseNumber.ToString(), modelString);
                if (!string.IsNullOrWhiteSpace(printerCounterSetting.cid))
                {
                    printersCounterSettings.Add(ip, printerCounterSetting);
                }
                else
                {
                    return;
                }
            }

            blackPercent = cyanPercent = magentaPercent = yellowPercent = "0";
            const string consumableDescRoot = "1.3.6.1.2.1.43.12.1.1.4.1";
            var consumableSupply = printerCounterSetting.oid_consumable_supply_root;
            var consumableMaximum = printerCounterSetting.oid_consumable_maxcapcity_root;
            var consumableLevel = printerCounterSetting.oid_consumable_level_root;
            //use ver1 walk
            //Do not use ver2 walk(No instance), use ver1 walk
            var resultWalkList = GetSubTreeByVer1(ip, consumableDescRoot, 161);
            // A null walk result means the walk threw, for example on a timeout, so the
            // percentages stay "0".
            if (resultWalkList == null)
            {
                //The physical device does not support this operation.
                return;
            }
            // The number of description rows sets how many row indices are queried, starting at 1.
            var count = resultWalkList.Count;
            if (count == 0)
            {
                return;
            }
            var oidConsumableSupply = new string[count];
            var oidConsumableMaximum = new string[count];
            var oidConsumableLevel = new string[count];
            // Row OIDs are built as root + ".1." + n for n from 1 to count, so a count of 4 gives
            // .1.1 to .1.4 under each root. This relies on the rows being numbered from 1 without
            // gaps.
            for (var i = 0; i < count; i++)
            {
                oidConsumableSupply[i] = consumableSupply + ".1." + (i + 1); //consumable supply description
                oidConsumableMaximum[i] = consumableMaximum + ".1." + (i + 1);    //consumable maximum capcity
                oidConsumableLevel[i] = consumableLevel + ".1." + (i + 1); //consumable lavel
            }

            // Each column is fetched in one version 1 Get. The loops below pair the three results
            // by position, so each result must list its rows in the order they were requested.
            var resultConsumableSupply = GetOidValueBySimpleSnmp(ip, oidConsumableSupply);
            var resultConsumableMaximum = GetOidValueBySimpleSnmp(ip, oidConsumableMaximum);
            var resultConsumableLevel = GetOidValueBySimpleSnmp(ip, oidConsumableLevel);

            // If any one column read fails, all four results become "" instead of "0", which marks
            // a read failure rather than an empty supply.
            if (resultConsumableSupply == null || resultConsumableMaximum == null || resultConsumableLevel == null)
            {
                blackPercent = cyanPercent = magentaPercent = yellowPercent = "";
                return;
            }
            // Array sizes follow the reply counts, while the matching loop runs to the walk count,
            // so each reply must hold one value per requested row.
            var varConsumableSupply = new string[resultConsumableSupply.Count];
            var varConsumableMaximum = new string[resultConsumableMaximum.Count];
            var varConsumableLevel = new string[resultConsumableLevel.Count];
            var j = 0;
            foreach (var item in resultConsumableSupply)
            {
                varConsumableSupply[j] = item.Value.ToString();
                j++;
            }
            j = 0;
            foreach (var item in resultConsumableMaximum)
            {
                varConsumableMaximum[j] = item.Value.ToString();
                j++;
            }
            j = 0;
            foreach (var item in resultConsumableLevel)
            {
                varConsumableLevel[j] = item.Value.ToString();
                j++;
            }

            var divisorBlack = 1;
            var divisorCyan = 1;
            var divisorMagenta = 1;
            var divisorYellow = 1;
            var dividendBlack = 0;
            var dividendMagenta = 0;
            var dividendYellow = 0;
            var dividendCyan = 0;
            // Each description is matched by colour word without regard to case, and when several
            // rows match one colour the last one wins. A colour with no row keeps divisor 1 and
            // level 0, which yields "0".
            for (var i = 0; i < count; i++)
            {
                if (varConsumableSupply[i].ToLower().Contains("black"))
                {
                    divisorBlack = IntTryParse1(varConsumableMaximum[i]);
                    dividendBlack = IntTryParse0(varConsumableLevel[i]);
                }
                if (varConsumableSupply[i].ToLower().Contains("cyan"))
                {
                    divisorCyan = IntTryParse1(varConsumableMaximum[i]);
                    dividendCyan = IntTryParse0(varConsumableLevel[i]);
                }
                if (varConsumableSupply[i].ToLower().Contains("magenta"))
                {
                    divisorMagenta = IntTryParse1(varConsumableMaximum[i]);
                    dividendMagenta = IntTryParse0(varConsumableLevel[i]);
                }
                if (varConsumableSupply[i].ToLower().Contains("yellow"))
                {
                    divisorYellow = IntTryParse1(varConsumableMaximum[i]);
                    dividendYellow = IntTryParse0(varConsumableLevel[i]);
                }
            }

            //consumable percent
            cyanPercent = ConsumablePercent(dividendCyan, divisorCyan);
            magentaPercent = ConsumablePercent(dividendMagenta, divisorMagenta);
            yellowPercent = ConsumablePercent(dividendYellow, divisorYellow);
            blackPercent = ConsumablePercent(dividendBlack, divisorBlack);
        }

        private static int IntTryParse1(string inputValue)
        {
            // Used for maximum capacity: both unparsable text and 0 become 1, so ConsumablePercent
            // never divides by zero for these callers. Negative maxima pass through unchanged.
            int iValue;
            if (!int.TryParse(inputValue, out iValue))
            {
                return 1;
            }
            if (iValue == 0)
            {
                return 1;
            }
            
            return iValue;
        }

        private static int IntTryParse0(string inputValue)
        {
            // Used for levels: unparsable text becomes 0, while negative special levels such as -3
            // pass through so ConsumablePercent can name them.
            int iValue;
            if (!int.TryParse(inputValue, out iValue))
            {
                return 0;
            }
            return iValue;
        }

        private static string ConsumablePercent(int dividend, int divisor)
        {
            if (dividend == -1)  //csumable precent == -1, other level ie: "sufficientForUnknownLevel"
            {
                return "other";
            }
            if (dividend == -2)  //csumable precent == -2, unknown level ie: "unknown"
            {
                return "unknown";
            }
            if (dividend == -3)    //This value o indicate that the agent recognizes that some supply has some lavel remaining, but does not recognize enough information to compute a reliable percentage.
            {
                return "some";
            }
            // The divisors passed in by GetPrinterConsumables come from IntTryParse1, which does
            // not return 0, so this branch is reached only through other callers.
            if (divisor == 0)
            {
                return "";
            }

            // Integer division truncates. Example: level 3500 with maximum 7000 gives 3500 * 100 /
            // 7000 = 50, and a level of 1 with maximum 3 gives "33".
            return (dividend * 100 / divisor).ToString();
        }
        #endregion

        #region Methods GetWalk

        /// <summary>
        /// use snmp v2 walk command to get snmp information
        /// </summary>
        /// <param name="host">printer ip</param>
        /// <param name="irootOid">oid str</param>
        /// <param name="port">snmp port</param>
        public static Dictionary<string, string> GetWalkValueByVer2(string host, string irootOid, int port = 161)
        {
            // Walks a subtree with GetBulk under version 2 and returns each OID's text with its
            // value text. A request exception closes the socket and is rethrown. An agent error
            // status stops the walk and keeps what was collected so far.
            var oidValueList = new Dictionary<string, string>();

            var param = new AgentParameters(new OctetString(SnmpCommunity));
            param.Version = SnmpVersion.Ver2;
            var agent = new UdpTarget(new IpAddress(host), port, 2000, 1);
            var rootOid = new Oid(irootOid);

            // used inside the loop to determine when
            // to stop when we're no longer in our
            // table's OID space

            // this OID will represent our moving pointer
            // that will be used to roll through the table
            var lastOid = (Oid)rootOid.Clone();

            // build our moving getbulk pdu and
            // initialize it. 
            var pdu = new Pdu(PduType.GetBulk);
            pdu.NonRepeaters = 0;
            // Up to five varbinds come back per request, so walking twelve rows takes three round
            // trips.
            pdu.MaxRepetitions = 5;

            // while our saved OID is still part of our
            // requesting tree and we haven't encountered
            // an error
            //
            while (lastOid != null)
            {
                // update the PDU to be the most current
                // and increment the request id (not
                // really necessary)
                //
                if (pdu.RequestId != 0)
                {
                    // The id is bumped only once the library has assigned a nonzero one, so each
                    // request after the first carries a new id.
                    pdu.RequestId += 1;
                }

                // clear last OID sent in and add the new one
                //
                pdu.VbList.Clear();
                pdu.VbList.Add(lastOid);

                // make the request
                //
                SnmpV2Packet result;
                try
                {
                    // The cast assumes a version 2 reply, which matches the version set on the
                    // parameters above.
                    result = (SnmpV2Packet)agent.Request(pdu, param);
                }
                catch
                {
                    agent.Close();
                    throw;
                }


                // if result is null then agent didn't
                // reply or we couldn't parse the reply.
                //
                if (result != null)
                {
                    // ErrorStatus other then 0 is an error returned by 
                    // the Agent - see SnmpConstants for error definitions
                    //
                    if (result.Pdu.ErrorStatus != 0)
                    {
                        break;
                    }

                    // Loop through results
                    foreach (var currentVarBind in result.Pdu.VbList)
                    {
                        // Check that the current OID is part of the requested tree
                        if (rootOid.IsRootOf(currentVarBind.Oid))
                        {
                            // if this is the case, add it
                            oidValueList.Add(currentVarBind.Oid.ToString(), currentVarBind.Value.ToString());
                            // The last in-tree OID becomes the start of the next request. The
                            // first OID outside the tree sets lastOid to null, which ends the
                            // while loop after this batch.
                            lastOid = currentVarBind.Oid;
                        }
                        else
                        {
                            // we've left our tree so set the lastOID to null
                            // so the while loop will exit
                            lastOid = null;
                        }
                    }
                }
            }
            agent.Close();
            return oidValueList;
        }

        /// <summary>
        /// Get sub-tree node oid by Toshiba device use snmp version 1 and walk command.
        /// use the GetByNext. In my every practical test, can't get result by use PduType.GetBulk
        /// </summary>
        /// <param name="ip">printer ip</param>
        /// <param name="irootOid">oid str</param>
        /// <param name="port">snmp port</param>
        public static Dictionary<string, string> GetSubTreeByVer1(string ip, string irootOid, int port = 161)
        {
            // Walks a subtree one GetNext at a time under version 1, returning each OID's text
            // with its value text. Any exception, such as a timeout, returns null instead of a
            // partial map. An agent error status, which a version 1 agent sends once the walk
            // passes its last object, ends the walk and returns what was found.
            UdpTarget agent = null;
            try
            {
                var oidValueList = new Dictionary<string, string>();

                var param = new AgentParameters(new OctetString(SnmpCommunity));
                param.Version = SnmpVersion.Ver1;
                agent = new UdpTarget(new IpAddress(ip), port, 2000, 1);
                var rootOid = new Oid(irootOid);
                // Cloning lets lastOid move forward while rootOid stays fixed for the IsRootOf
                // tests.
                var lastOid = (Oid)rootOid.Clone();
                var pdu = new Pdu(PduType.GetNext);
                while (lastOid != null)
                {
                    if (pdu.RequestId != 0)
                    {
                        pdu.RequestId += 1;
                    }

                    pdu.VbList.Clear();
                    pdu.VbList.Add(lastOid);

                    // Each GetNext asks for the object after lastOid, so the walk advances one OID
                    // per round trip.
                    var result = (SnmpV1Packet)agent.Request(pdu, param);

                    if (result != null)
                    {
                        if (result.Pdu.ErrorStatus != 0)
                        {
                            lastOid = null;
                            break;
                        }

                        foreach (var currentVarBind in result.Pdu.VbList)
                        {
                            // Example: with root 1.3.6.1.2.1.43, a reply of
                            // 1.3.6.1.2.1.43.5.1.1.1.1 is kept and becomes the next request, while
                            // a reply under 1.3.6.1.2.1.44 ends the walk.
                            if (rootOid.IsRootOf(currentVarBind.Oid))
                            {
                                oidValueList.Add(currentVarBind.Oid.ToString(), currentVarBind.Value.ToString());
                                lastOid = currentVarBind.Oid;
                            }
                            else
                            {
                                lastOid = null;
                            }
                        }
                    }
                }
                return oidValueList;
            }
            catch (Exception)
            {
                // Returning null rather than a partial map lets IsStandardPrinter and
                // SnmpScanAddresses treat a broken walk as no printer.
                return null;
            }
            finally
            {
                if (agent != null)
                {
                    agent.Close();
                }
            }
        }

        /// <summary>
        /// Get sub-tree node oid by Toshiba device use snmp version 1 and walk command.
        /// use the GetByNext. In my every practical test, can't get result by use PduType.GetBulk
        /// </summary>
        /// <param name="ip">printer ip</param>
        /// <param name="irootOid">oid str</param>
        /// <param name="port">snmp port</param>
        public static Dictionary<Oid, AsnType> GetSubTreeAsnTypeValuesByVer1(string ip, string irootOid, int port = 161)
        {
            // Runs the same walk as GetSubTreeByVer1 but keeps the Oid objects and raw AsnType
            // values, so GetPrinterStatus can check each value's type before turning it into text.
            UdpTarget agent = null;
            try
            {
                var oidValueList = new Dictionary<Oid, AsnType>();

                var param = new AgentParameters(new OctetString(SnmpCommunity));
                param.Version = SnmpVersion.Ver1;
                agent = new UdpTarget(new IpAddress(ip), port, 2000, 1);
                var rootOid = new Oid(irootOid);
                var lastOid = (Oid)rootOid.Clone();
                var pdu = new Pdu(PduType.GetNext);
                while (lastOid != null)
                {
                    if (pdu.RequestId != 0)
                    {
                        pdu.RequestId += 1;
                    }

                    pdu.VbList.Clear();
                    pdu.VbList.Add(lastOid);

                    var result = (SnmpV1Packet)agent.Request(pdu, param);

                    if (result != null)
                    {
                        if (result.Pdu.ErrorStatus != 0)
                        {
                            lastOid = null;
                            break;
                        }

                        foreach (var currentVarBind in result.Pdu.VbList)
                        {
                            if (rootOid.IsRootOf(currentVarBind.Oid))
                            {
                                // The key is the Oid object from the reply, so lookups must use an
                                // Oid that compares equal rather than a string.
                                oidValueList.Add(currentVarBind.Oid, currentVarBind.Value);
                                lastOid = currentVarBind.Oid;
                            }
                            else
                            {
                                lastOid = null;
                            }
                        }
                    }
                }
                return oidValueList;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (agent != null)
                {
                    agent.Close();
                }
            }
        }

        /// <summary>
        /// GetSubTreeValueByVer1
        /// </summary>
        public static Dictionary<string, AsnType> GetWalkByVer1(string ip, string irootOid, int port = 161)
        {
            // Runs the same version 1 walk once more, keyed by OID strings but keeping the raw
            // AsnType values, with null on any exception.
            UdpTarget agent = null;
            try
            {
                var oidValueList = new Dictionary<string, AsnType>();

                var param = new AgentParameters(new OctetString(SnmpCommunity));
                param.Version = SnmpVersion.Ver1;
                agent = new UdpTarget(new IpAddress(ip), port, 2000, 1);
                var rootOid = new Oid(irootOid);
                var lastOid = (Oid)rootOid.Clone();
                var pdu = new Pdu(PduType.GetNext);
                while (lastOid != null)
                {
                    if (pdu.RequestId != 0)
                    {
                        pdu.RequestId += 1;
                    }

                    pdu.VbList.Clear();
                    pdu.VbList.Add(lastOid);

                    var result = (SnmpV1Packet)agent.Request(pdu, param);

                    if (result != null)
                    {
                        if (result.Pdu.ErrorStatus != 0)
                        {
                            lastOid = null;
                            break;
                        }

                        foreach (var currentVarBind in result.Pdu.VbList)
                        {
                            if (rootOid.IsRootOf(currentVarBind.Oid))
                            {
                                oidValueList.Add(currentVarBind.Oid.ToString(), currentVarBind.Value);
                                lastOid = currentVarBind.Oid;
                            }
                            else
                            {
                                lastOid = null;
                            }
                        }
                    }
                }
                return oidValueList;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (agent != null)
                {
                    agent.Close();
                }
            }
        }
        #endregion

        #region others

        /// <summary>
        /// Check if the printer is standard MIB snmp 
        /// </summary>
        public static List<IPAddress> SnmpScanAddresses(List<IPAddress> ipAddresses)
        {
            // Returns only the addresses whose walk of the root below yields at least one value,
            // in input order. The addresses are walked one after another, so each unreachable one
            // waits out its timeout and retry before the next begins.
            var returnIpAddresses = new List<IPAddress>();

            const string rootOid = "1.3.6.1.2.1.43";

            foreach (var ipAddress in ipAddresses)
            {
                var walkResults = GetSubTreeByVer1(ipAddress.ToString(), rootOid, 161);

                if ((walkResults != null) && (walkResults.Count != 0))
                {
                    returnIpAddresses.Add(ipAddress);
                }
            }

            return returnIpAddresses;
        }

        /// <summary>
        /// Check if the printer is standard MIB snmp 
        /// </summary>
        public static bool IsStandardPrinter(IPAddress ipAddress)
        {
            // Delegates with the address text, so both overloads give the same answer.
            return IsStandardPrinter(ipAddress.ToString());
        }

        /// <summary>
        /// Check if the printer is standard MIB snmp 
        /// </summary>
        public static bool IsStandardPrinter(string ipAddress)
        {
            // True only when the walk succeeds and finds at least one value; a failed walk and an
            // empty subtree both give false.
            const string rootOid = "1.3.6.1.2.1.43";

            var walkResults = GetSubTreeByVer1(ipAddress, rootOid, 161);

            if (walkResults == null)
            {
                //snmp community is not readable
                return false;
            }
            if (walkResults.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get printer firmware date
        /// </summary>
        /// <param name="ip">printer ip address</param>
        /// <param name="version">snmp version v1 OR v2c OR v3</param>
        public static DateTime? GetFirmwareDate(string ip, SnmpVersion version = SnmpVersion.Ver1)
        {
            // Tries a fixed sequence of sources and returns the first date that parses. It starts
            // with patterns in the system description text, then tries several vendor OIDs, and
            // returns null when none works. Every read goes through the single-value GetOidValue
            // with its default version 1, so failed reads come back as null and the next source is
            // tried.
            var modelName = GetOidValue(ip, "1.3.6.1.2.1.1.1.0");
            if (!string.IsNullOrEmpty(modelName))
            {
                DateTime dateValue;
                // The date is read from the ten characters right after "CIDATE ", when the text
                // holds that many.
                var cidateTagIndex = modelName.IndexOf("CIDATE ", StringComparison.InvariantCultureIgnoreCase);
                // The length test keeps Substring in range, since the text must reach seven plus
                // ten characters past the tag's start. Example: a tag found at index 20 needs a
                // text length of at least 37.
                if (cidateTagIndex >= 0
                    && modelName.Length >= cidateTagIndex + "CIDATE ".Length + "MM/dd/yyyy".Length
                    && DateTime.TryParseExact(
                    modelName.Substring(cidateTagIndex + "CIDATE ".Length, "MM/dd/yyyy".Length),
                    "MM/dd/yyyy",
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out dateValue))
                {
                    return dateValue;
                }
                // For these three prefixes, the date is the field taken from the last opening
                // parenthesis onward, parsed as yy.MM.dd or yyyy.MM.dd.
                if (modelName.StartsWith("XCD PONY", StringComparison.InvariantCultureIgnoreCase)
                    || modelName.StartsWith("INTERMEC EASYLAN", StringComparison.InvariantCultureIgnoreCase)
                    || modelName.StartsWith("Brother ", StringComparison.InvariantCultureIgnoreCase))
                {
                    var lastIndexOpenParen = modelName.LastIndexOf("(", StringComparison.InvariantCultureIgnoreCase);
                    string dateString;
                    if (lastIndexOpenParen >= 0
                        && modelName.ExtractDelimitedString("(", ")", lastIndexOpenParen, out dateString)
                        && DateTime.TryParseExact(dateString, new[] { "yy.MM.dd", "yyyy.MM.dd" },
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.None,
                        out dateValue))
                    {
                        return dateValue;
                    }
                }
                if (modelName.ContainsIgnoreCase("AXIS 5600+"))
                {
                    // The last eleven characters are read as a month abbreviation, a day and a
                    // four-digit year.
                    var substring = modelName.Substring(modelName.Length - "MMM dd yyyy".Length);
                    if (DateTime.TryParseExact(substring, "MMM dd yyyy",
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.None,
                        out dateValue))
                    {
                        return dateValue;
                    }
                }
                if (modelName.ContainsIgnoreCase("SAMSUNG"))
                {
                    string osString;
                    // && binds tighter than ||, so this reads as: the CLP-600 series with an "; OS
                    // " field, or any text with a ";NIC " field. Either way osString holds the
                    // extracted field.
                    if (modelName.ContainsIgnoreCase("SAMSUNG CLP-600 SERIES")
                        && modelName.ExtractDelimitedString("; OS ", ";", 0, out osString)
                        || modelName.ExtractDelimitedString(";NIC ", ";", 0, out osString))
                    {
                        // More than ten characters are required, and the last ten are parsed as
                        // MM-dd-yyyy.
                        if (osString.Length - "MM-dd-yyyy".Length > 0)
                        {
                            var substring = osString.Substring(osString.Length - "MM-dd-yyyy".Length);
                            if (DateTime.TryParseExact(substring,
                                "MM-dd-yyyy",
                                CultureInfo.InvariantCulture,
                                DateTimeStyles.None,
                                out dateValue))
                            {
                                return dateValue;
                            }
                        }
                    }
                }
            }
            // This step runs only when the system description gave no date. A value that comes
            // back as a hex dump, its bytes separated by spaces, is hex-decoded first; a printable
            // value such as "20110105" is used as it is.
            var innerData = GetOidValue(ip, "1.3.6.1.4.1.11.2.3.9.4.2.1.1.3.5.0");
            if (innerData != null && innerData.Contains(" "))
            {
                innerData = HpStringToUtf8(innerData);
            }
            // The exact yyyyMMdd form is tried first, then a general parse that follows the
            // current culture.
            if (innerData != null)
            {
                const string dateFormat = "yyyyMMdd";
                DateTime dateTimeValue;
                if (DateTime.TryParseExact(innerData, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTimeValue)
                    || DateTime.TryParse(innerData, out dateTimeValue))
                {
                    return dateTimeValue;
                }
            }

            //1.3.6.1.4.1.11.2.3.9.1.1.7.0
            var ip1Firmware = HpStringToUtf8(GetOidValue(ip, "1.3.6.1.4.1.11.2.3.9.1.1.7.0"));
            // A failed read passes null into HpStringToUtf8, which hands it back unchanged, so the
            // null check below covers that case. The field after ";FWVER:" up to the next ';' must
            // be exactly yyyyMMdd.
            const string fwverTag = ";FWVER:";
            const string fwverFormat = "yyyyMMdd";
            string fwverString;
            if (ip1Firmware != null
                && ip1Firmware.ExtractDelimitedString(fwverTag, ";", 0, out fwverString))
            {
                DateTime fwverDateTime;
                if (DateTime.TryParseExact(fwverString, fwverFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out fwverDateTime))
                {
                    return fwverDateTime;
                }
            }

            //1.3.6.1.4.1.3641.4.641.2.1.2.0 fwVer RFC1759
            //1.3.6.1.4.1.3641.3.641.2.1.2.0 fwVer
            //1.3.6.1.4.1.3641.3.24807.2.1.2.0 fwVer
            var ip2Firmware = GetOidValue(ip, "1.3.6.1.4.1.3641.4.641.2.1.2.0")
                              ?? GetOidValue(ip, "1.3.6.1.4.1.3641.3.641.2.1.2.0")
                              ?? GetOidValue(ip, "1.3.6.1.4.1.3641.3.24807.2.1.2.0");
            // The three OIDs are tried in order and the first non-null reply is used; its text
            // goes to a general parse that follows the current culture.
            if (ip2Firmware != null)
            {
                DateTime fwverDateTime;
                if (DateTime.TryParse(ip2Firmware, out fwverDateTime))
                {
                    return fwverDateTime;
                }
            }

            //1.3.6.1.4.1.367.3.2.1.1.1.10.0
            var rf1Firmware = GetOidValue(ip, "1.3.6.1.4.1.367.3.2.1.1.1.10.0");
            if (rf1Firmware != null)
            {
                //Roicoh ignore last 4 digital!!               
                const string rfverFormat = "yyMMdd";
                DateTime rfDateTime;
                // Only the first six characters are parsed, as yyMMdd. A shorter reply gives no date.
                if (rf1Firmware.Length >= rfverFormat.Length
                    && DateTime.TryParseExact(rf1Firmware.Substring(0, rfverFormat.Length), rfverFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out rfDateTime))
                {
                    return rfDateTime;
                }
            }

            // null means no source produced a date, and GetPrinterAge passes that null through.
            return null;
        }

        /// <summary>
        /// Get printer age based on the firmware date
        /// </summary>
        public static decimal? GetPrinterAge(DateTime? firmwareDateTime)
        {
            // Returns null when no date is known. Otherwise the hours elapsed since the firmware
            // date, measured against local time now, are divided by 8765.81277 hours per year. So
            // 8765.81277 hours give 1.0 and 17531.62554 give 2.0, and a firmware date in the
            // future gives a negative age.
            if (firmwareDateTime == null)
            {
                return null;
            }
            var currentTick = new TimeSpan(DateTime.Now.Ticks);
            var firmwareTick = new TimeSpan(firmwareDateTime.Value.Ticks);
            var deltaTick = currentTick.Subtract(firmwareTick);
            var years = deltaTick.TotalHours / 8765.81277;

            return (decimal)years;
        }

        /// <summary>
        /// refresh one printer global cache in printersCounterSettings.
        /// when printer configuraition changed, call this method.
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="version"></param>
        public static void RefreshPrintersCounterSetting(string ip, SnmpVersion version = SnmpVersion.Ver1)
        {
            // Asks CounterSettingHelper.RefreshCounterSetting directly instead of reading the
            // cache. The cached entry is swapped only for a setting with a non-blank cid;
            // otherwise any old entry stays as it was.
            var modelString = GetPrinterDefaultModel(ip, version);
            var enterpriseNumber = GetEnterpriseNumber(ip, version);
            {
                var printerCounterSetting = CounterSettingHelper.RefreshCounterSetting(ip, enterpriseNumber.ToString(), modelString);
                if (!string.IsNullOrWhiteSpace(printerCounterSetting.cid))
                {
                    //refresh cache
                    printersCounterSettings.Remove(ip);
                    // Remove runs first because Dictionary.Add throws on a key that is already
                    // present; Remove on a missing key just returns false.
                    printersCounterSettings.Add(ip, printerCounterSetting);
                }
            }
        }
        #endregion
    }
}
