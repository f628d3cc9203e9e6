/*
 * Resolves the counter setting to use for a printer from its IP, enterprise number and model, and
 * caches what it finds in static dictionaries. The lookup order is: the printer's own customer
 * setting id, then the enterprise's entry for the exact model, then the enterprise's entry for
 * DbHelper.ModelAll, then the system default stored under enterprise "0". GetPrinterCounterSetting
 * reads from the caches and queries DbHelper only on a miss. RefreshCounterSetting queries the
 * database again for the printer and its enterprise entries, and overwrites what is cached. Both
 * public entry points fill the empty OID fields of a found setting from the system default and
 * strip one trailing dot from each OID, then store the result per IP for reporting.
 */
using PritaVel.Entity;
using System;
using System.Collections.Generic;

namespace PritaVel.Helper
{
    /// <summary>
    /// 计数器配置工具
    /// </summary>
    public static class CounterSettingHelper
    {
        /// <summary>
        /// 系统默认设定的企业号
        /// </summary>
        private const string SysDefaultEnterpriseNumber = "0";

        /// <summary>
        /// 客户的计数器设置
        /// key=customersettingid
        /// </summary>
        private static Dictionary<string, CounterSetting> customerCounterSettings = new Dictionary<string, CounterSetting>();
        /// <summary>
        /// 系统的设备计数器设置
        /// key=econuma,item={key=model,item=CounterSetting}
        /// </summary>
        private static Dictionary<string, Dictionary<string, CounterSetting>> sysCounterSettings = new Dictionary<string, Dictionary<string, CounterSetting>>();
        /// <summary>
        /// 打印机的计数器设置，专用于报表使用。
        /// </summary>
        private static Dictionary<string, CounterSetting> printerCounterSettings = new Dictionary<string, CounterSetting>();
        /// <summary>
        /// 打印机和计数器配置对应
        /// </summary>
        private static Dictionary<string, string> printersDictionary = new Dictionary<string, string>();

        /// <summary>
        /// 获得打印机自动采集时的计数器设置，为了防止中间设定更改，与refresh区别开。
        /// </summary>
        /// <param name="ip">打印机IP</param>
        /// <param name="enterpriseNumber">打印机所属企业号</param>
        /// <param name="model">打印机型号。为了准确性，使用snmp采集时的实际型号。</param>
        /// <returns>cid为null时，返回的是未找到计数器设置。</returns>
        public static CounterSetting RefreshCounterSetting(string ip, string enterpriseNumber, string model)
        {
            // Enterprise number "-1" returns a new default CounterSetting at once. No lookup is
            // done and no cache is read or written.
            if (enterpriseNumber == "-1") return new CounterSetting();

            // Unlike the report path, this reloads the printer's setting id and the customer and
            // enterprise settings from the database. So a setting changed in the meantime is
            // picked up, not served from memory.
            CounterSetting result = ReGeneratePrinterCounterSetting(ip, enterpriseNumber, model);
            //缺少的设定由备用SOD补足。
            if (!string.IsNullOrEmpty(result.cid))
            {
                // Only a setting that was found, with a non-empty cid, is merged with the system
                // default and stored for reports. An empty result goes back to the caller as it
                // is.
                MergeEnterpriseSysDefaultCounterSetting(result);
                // Removing before adding lets this replace an existing entry for the same IP.
                // Dictionary.Add would throw on a duplicate key.
                printerCounterSettings.Remove(ip);
                printerCounterSettings.Add(ip, result);
            }

            // If nothing was found, any earlier report entry for this IP stays in
            // printerCounterSettings unchanged.
            return result;
        }

        /// <summary>
        /// 获得打印机使用的计数器设置,适用于报表使用。
        /// </summary>
        /// <param name="ip">打印机IP</param>
        /// <param name="enterpriseNumber">打印机所属企业号</param>
        /// <param name="model">打印机型号</param>
        /// <returns>cid为null时，返回的是未找到计数器设置。</returns>
        public static CounterSetting GetPrinterCounterSetting(string ip, string enterpriseNumber, string model)
        {
            if (enterpriseNumber == "-1") return new CounterSetting();

            CounterSetting result;
            // A hit returns the setting that was already merged and trimmed. It is not reloaded,
            // so later database changes show up here only after RefreshCounterSetting runs for
            // this IP.
            if (printerCounterSettings.TryGetValue(ip, out result))
            {
                return result;
            }

            // Runs only on a cache miss, so the Add below cannot meet an existing key for this IP.
            result = GeneratePrinterCounterSetting(ip, enterpriseNumber, model);
            //缺少的设定由备用SOD补足。
            if (!string.IsNullOrEmpty(result.cid))
            {
                MergeEnterpriseSysDefaultCounterSetting(result);
                // Only found settings are cached. A printer whose lookup finds nothing goes
                // through the full lookup again on every call.
                printerCounterSettings.Add(ip, result);
            }
            
            return result;
        }

        /// <summary>
        /// 查找入口
        /// 有配置id，则使用；
        /// 无配置id，找企业默认（有型号找型号，无型号ALL优先）
        /// 企业无默认值或企业找不到，找系统默认；
        /// </summary>
        /// <param name="ip">打印机IP</param>
        /// <param name="enterpriseNumber">打印机企业号</param>
        /// <param name="model">打印机型号</param>
        /// <returns></returns>
        private static CounterSetting GeneratePrinterCounterSetting(string ip, string enterpriseNumber, string model)
        {
            string counterId;
            // The IP-to-id mapping is cached even when the id is null or empty. Such a printer
            // skips the customer step on later calls, without touching the database, until
            // RefreshCounterSetting reloads its id.
            if (!printersDictionary.TryGetValue(ip, out counterId))
            {
                // 1 找对应的CounterSettingId
                var cs = DbHelper.GetPrinterByIp(ip);
                counterId = cs.CounterSettingId;
                printersDictionary.Add(ip, counterId);
            }
            
            // 2.1 通过CounterSettingId找客户配置
            if (!string.IsNullOrEmpty(counterId))
            {
                // 2 尝试在customerCounterSettings中找CounterSettingId
                CounterSetting counterSetting;
                // A customer setting already cached under this id wins over every enterprise and
                // system entry.
                if (customerCounterSettings.TryGetValue(counterId, out counterSetting))
                {
                    return counterSetting;
                }

                // 没有找到对应记录则尝试查找数据库
                counterSetting = DbHelper.GetCounterSettingsTop1FromCustomerSettingByPK(counterId);
                // A database miss is not cached, and the lookup falls through to the enterprise
                // step. Later calls with the same id query the database again.
                if (!string.IsNullOrEmpty(counterSetting.cid))
                {
                    customerCounterSettings.Add(counterId, counterSetting);
                    return counterSetting;
                }
            }

            // 2.2 根据企业号和型号找配置
            Dictionary<string, CounterSetting> sysModel;
            // The cached value for an enterprise is an inner dictionary keyed by model, plus the
            // DbHelper.ModelAll key for the enterprise-wide entry.
            if (sysCounterSettings.TryGetValue(enterpriseNumber, out sysModel))
            {
                // 找型号对应的配置
                CounterSetting cs;
                // The exact model is tried before the enterprise-wide ALL entry. For example, with
                // "X" and ALL both cached for an enterprise, model "X" gets its own entry.
                if (sysModel.TryGetValue(model, out cs))
                {
                    return cs;
                }

                // The exact model is checked in the database before the cached ALL entry. This
                // lets a model-specific row added later take priority over an ALL entry cached
                // earlier.
                cs = DbHelper.GetCounterSettingsTop1FromSysSetting(enterpriseNumber, model);
                if (!string.IsNullOrEmpty(cs.cid))
                {
                    // The inner dictionary is changed in place. The Remove and Add pair then
                    // stores that same dictionary again under the enterprise key.
                    sysModel.Add(model, cs);
                    sysCounterSettings.Remove(enterpriseNumber);
                    sysCounterSettings.Add(enterpriseNumber, sysModel);
                    return cs;
                }

                // Fallback to the enterprise-wide entry. For example, if enterprise "E1" has
                // nothing for model "X" but has an ALL row, that ALL row is returned for "X".
                if (sysModel.TryGetValue(DbHelper.ModelAll, out cs))
                {
                    return cs;
                }

                // Reached only when the cache and the database both lack the model and ALL
                // entries, so adding the ALL key here cannot collide.
                cs = DbHelper.GetCounterSettingsAllModelDefaultFromSysSetting(enterpriseNumber);
                if (!string.IsNullOrEmpty(cs.cid))
                {
                    sysModel.Add(DbHelper.ModelAll, cs);
                    sysCounterSettings.Remove(enterpriseNumber);
                    sysCounterSettings.Add(enterpriseNumber, sysModel);
                    return cs;
                }
            }
            else
            {
                // 内存中找不到，尝试查找数据库
                sysModel = new Dictionary<string, CounterSetting>();
                // When the enterprise is not cached, the new inner dictionary is stored only if
                // the model or ALL query finds something. A miss leaves the enterprise uncached,
                // so it is queried again next time.
                CounterSetting counterSetting = DbHelper.GetCounterSettingsTop1FromSysSetting(enterpriseNumber, model);
                if (!string.IsNullOrEmpty(counterSetting.cid))
                {
                    sysModel.Add(model, counterSetting);
                    sysCounterSettings.Remove(enterpriseNumber);
                    sysCounterSettings.Add(enterpriseNumber, sysModel);
                    return counterSetting;
                }

                // 没有发现记录尝试通过ALL查找配置
                counterSetting = DbHelper.GetCounterSettingsAllModelDefaultFromSysSetting(enterpriseNumber);
                if (!string.IsNullOrEmpty(counterSetting.cid))
                {
                    sysModel.Add(DbHelper.ModelAll, counterSetting);
                    sysCounterSettings.Remove(enterpriseNumber);
                    sysCounterSettings.Add(enterpriseNumber, sysModel);
                    return counterSetting;
                }
            }

            // 3 找不到配置则找系统默认
            if (sysCounterSettings.TryGetValue(SysDefaultEnterpriseNumber, out sysModel))
            {
                // 找型号为ALL对应的配置
                CounterSetting cs;
                // The system default is held under enterprise "0" with the DbHelper.ModelAll key.
                // The printer's model plays no part at this step.
                if (sysModel.TryGetValue(DbHelper.ModelAll, out cs))
                {
                    return cs;
                }
                // 如果找不到，则尝试在数据库中查找
                cs = DbHelper.GetCounterSettingsOfSysDefault();
                // Only a found default is cached.
                if (!string.IsNullOrEmpty(cs.cid))
                {
                    sysModel.Add(DbHelper.ModelAll, cs);
                    sysCounterSettings.Remove(SysDefaultEnterpriseNumber);
                    sysCounterSettings.Add(SysDefaultEnterpriseNumber, sysModel);
                    return cs;
                }
                // The database result is returned even when its cid is empty. Callers treat an
                // empty cid as "no setting found".
                return cs;
            }
            else
            {
                // 内存中找不到，内存中没有则尝试查找数据库
                sysModel = new Dictionary<string, CounterSetting>();
                // Last resort when the system default is not cached. A miss here returns the empty
                // result without caching anything.
                CounterSetting cs = DbHelper.GetCounterSettingsOfSysDefault();
                if (!string.IsNullOrEmpty(cs.cid))
                {
                    sysModel.Add(DbHelper.ModelAll, cs);
                    sysCounterSettings.Remove(SysDefaultEnterpriseNumber);
                    sysCounterSettings.Add(SysDefaultEnterpriseNumber, sysModel);
                    return cs;
                }

                return cs;
            }
        }

        /// <summary>
        /// 查找入口
        /// 找对应的企业号和型号；
        /// 找企业默认（有型号找型号，无型号ALL优先）；
        /// 企业无默认值或企业找不到，找系统默认；
        /// </summary>
        /// <param name="ip">打印机IP</param>
        /// <param name="enterpriseNumber">打印机企业号</param>
        /// <param name="model">打印机型号</param>
        /// <returns></returns>
        private static CounterSetting ReGeneratePrinterCounterSetting(string ip, string enterpriseNumber, string model)
        {
            // 1 重新设定新的CounterSettingId
            var cs = DbHelper.GetPrinterByIp(ip);
            // The printer row is always read from the database here, so a changed setting id takes
            // effect.
            string counterId = cs.CounterSettingId;

            // Overwrites the cached IP-to-id mapping, which GetPrinterCounterSetting relies on
            // later, including when the new id is empty.
            printersDictionary.Remove(ip);
            printersDictionary.Add(ip, counterId);

            // 2.1 通过CounterSettingId找客户配置
            if (!string.IsNullOrEmpty(counterId))
            {
                // The customer setting is always re-read. The old cached entry is replaced only
                // when the database still returns a setting with a cid, and is otherwise left as
                // it was.
                CounterSetting counterSetting = DbHelper.GetCounterSettingsTop1FromCustomerSettingByPK(counterId);
                if (!string.IsNullOrEmpty(counterSetting.cid))
                {
                    customerCounterSettings.Remove(counterId);
                    customerCounterSettings.Add(counterId, counterSetting);
                    return counterSetting;
                }
            }

            // 2.2 根据企业号找系统默认。
            Dictionary<string, CounterSetting> sysModel;
            // For a cached enterprise, the model and ALL entries are re-queried and replace their
            // old values. Other models cached for the same enterprise are left untouched.
            if (sysCounterSettings.TryGetValue(enterpriseNumber, out sysModel))
            {
                // 先查model对应的配置
                CounterSetting counterSetting = DbHelper.GetCounterSettingsTop1FromSysSetting(enterpriseNumber, model);
                if (!string.IsNullOrEmpty(counterSetting.cid))
                {
                    // Removing first is needed because this model may already be cached, and Add
                    // would throw on that key.
                    sysModel.Remove(model);
                    sysModel.Add(model, counterSetting);
                    sysCounterSettings.Remove(enterpriseNumber);
                    sysCounterSettings.Add(enterpriseNumber, sysModel);
                    return counterSetting;
                }

                // 如果找不到，再查ALL对应的配置
                counterSetting = DbHelper.GetCounterSettingsAllModelDefaultFromSysSetting(enterpriseNumber);
                // The ALL entry is refreshed only when no model-specific row exists. A cached ALL
                // entry is kept if the database no longer returns one.
                if (!string.IsNullOrEmpty(counterSetting.cid))
                {
                    sysModel.Remove(DbHelper.ModelAll);
                    sysModel.Add(DbHelper.ModelAll, counterSetting);
                    sysCounterSettings.Remove(enterpriseNumber);
                    sysCounterSettings.Add(enterpriseNumber, sysModel);
                    return counterSetting;
                }
            }
            else
            {
                // 内存中找不到，尝试查找数据库
                sysModel = new Dictionary<string, CounterSetting>();
                // Same path as the uncached enterprise branch of GeneratePrinterCounterSetting.
                // Nothing is cached unless a row is found.
                CounterSetting counterSetting = DbHelper.GetCounterSettingsTop1FromSysSetting(enterpriseNumber, model);
                if (!string.IsNullOrEmpty(counterSetting.cid))
                {
                    sysModel.Add(model, counterSetting);
                    sysCounterSettings.Remove(enterpriseNumber);
                    sysCounterSettings.Add(enterpriseNumber, sysModel);
                    return counterSetting;
                }

                // 没有发现记录尝试通过ALL查找配置
                counterSetting = DbHelper.GetCounterSettingsAllModelDefaultFromSysSetting(enterpriseNumber);
                if (!string.IsNullOrEmpty(counterSetting.cid))
                {
                    sysModel.Add(DbHelper.ModelAll, counterSetting);
                    sysCounterSettings.Remove(enterpriseNumber);
                    sysCounterSettings.Add(enterpriseNumber, sysModel);
                    return counterSetting;
                }
            }

            // 3 找不到配置则找系统默认
            if (sysCounterSettings.TryGetValue(SysDefaultEnterpriseNumber, out sysModel))
            {
                // 找型号为ALL对应的配置
                CounterSetting cs2;
                // A cached system default is reused even on refresh. Only the customer and
                // enterprise levels are re-read from the database.
                if (sysModel.TryGetValue(DbHelper.ModelAll, out cs2))
                {
                    return cs2;
                }
                // 如果找不到，则尝试在数据库中查找
                cs2 = DbHelper.GetCounterSettingsOfSysDefault();
                if (!string.IsNullOrEmpty(cs2.cid))
                {
                    sysModel.Add(DbHelper.ModelAll, cs2);
                    sysCounterSettings.Remove(SysDefaultEnterpriseNumber);
                    sysCounterSettings.Add(SysDefaultEnterpriseNumber, sysModel);
                    return cs2;
                }
                return cs2;
            }
            else
            {
                // 内存中找不到，内存中没有则尝试查找数据库
                sysModel = new Dictionary<string, CounterSetting>();
                // If no system default exists, the empty result is returned uncached, and
                // RefreshCounterSetting then skips the merge.
                CounterSetting counterSetting = DbHelper.GetCounterSettingsOfSysDefault();
                if (!string.IsNullOrEmpty(counterSetting.cid))
                {
                    sysModel.Add(DbHelper.ModelAll, counterSetting);
                    sysCounterSettings.Remove(SysDefaultEnterpriseNumber);
                    sysCounterSettings.Add(SysDefaultEnterpriseNumber, sysModel);
                    return counterSetting;
                }

                return counterSetting;
            }
        }


        /// <summary>
        /// 合并企业自有设定和核心SOD设定，SOD的设定作为备用。主要为报表使用。
        /// </summary>
        /// <param name="enterpriseCounterSetting">企业自有设定。</param>
        private static void MergeEnterpriseSysDefaultCounterSetting(CounterSetting enterpriseCounterSetting)
        {
            #region 获取SOD备用设定

            // The backup is always the system default, read from cache or loaded and cached here.
            // It is the same entry that GeneratePrinterCounterSetting uses in its last step.
            CounterSetting backUpCounterSetting;
            Dictionary<string, CounterSetting> sysModel;
            // Assigning backUpCounterSetting on every path lets the cid check below read it
            // safely.
            if (sysCounterSettings.TryGetValue(SysDefaultEnterpriseNumber, out sysModel))
            {
                // 找型号为ALL对应的SOD设定
                if (!sysModel.TryGetValue(DbHelper.ModelAll, out backUpCounterSetting))
                {
                    // 如果找不到，则尝试在数据库中查找
                    backUpCounterSetting = DbHelper.GetCounterSettingsOfSysDefault();
                    if (!string.IsNullOrEmpty(backUpCounterSetting.cid))
                    {
                        sysModel.Add(DbHelper.ModelAll, backUpCounterSetting);
                        sysCounterSettings.Remove(SysDefaultEnterpriseNumber);
                        sysCounterSettings.Add(SysDefaultEnterpriseNumber, sysModel);
                    }
                }
            }
            else
            {
                // 内存中找不到，内存中没有则尝试查找数据库
                sysModel = new Dictionary<string, CounterSetting>();
                backUpCounterSetting = DbHelper.GetCounterSettingsOfSysDefault();
                if (!string.IsNullOrEmpty(backUpCounterSetting.cid))
                {
                    sysModel.Add(DbHelper.ModelAll, backUpCounterSetting);
                    sysCounterSettings.Remove(SysDefaultEnterpriseNumber);
                    sysCounterSettings.Add(SysDefaultEnterpriseNumber, sysModel);
                }
            }

            // Without a backup nothing is filled, and no trailing dots are trimmed either. The
            // setting keeps its values exactly as loaded.
            if (string.IsNullOrEmpty(backUpCounterSetting.cid))
            {
                // SOD设定也没有找到。
                return;
            }

            #endregion

            #region 合并设定

            // Each OID is filled only when null or empty, so the enterprise's own values always
            // win. For example, an empty oid_mac takes the system default's value, while a set
            // oid_sn is kept.
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_sn)) enterpriseCounterSetting.oid_sn = backUpCounterSetting.oid_sn;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_manufacturer)) enterpriseCounterSetting.oid_manufacturer = backUpCounterSetting.oid_manufacturer;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_mac)) enterpriseCounterSetting.oid_mac = backUpCounterSetting.oid_mac;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_model)) enterpriseCounterSetting.oid_model = backUpCounterSetting.oid_model;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_output)) enterpriseCounterSetting.oid_output = backUpCounterSetting.oid_output;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_name)) enterpriseCounterSetting.oid_name = backUpCounterSetting.oid_name;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_firmware_date)) enterpriseCounterSetting.oid_firmware_date = backUpCounterSetting.oid_firmware_date;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_status)) enterpriseCounterSetting.oid_status = backUpCounterSetting.oid_status;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_status_description_root)) enterpriseCounterSetting.oid_status_description_root = backUpCounterSetting.oid_status_description_root;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_consumable_supply_root)) enterpriseCounterSetting.oid_consumable_supply_root = backUpCounterSetting.oid_consumable_supply_root;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_consumable_maxcapcity_root)) enterpriseCounterSetting.oid_consumable_maxcapcity_root = backUpCounterSetting.oid_consumable_maxcapcity_root;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_consumable_level_root)) enterpriseCounterSetting.oid_consumable_level_root = backUpCounterSetting.oid_consumable_level_root;

            // The same fill rule applies to every page-counter OID, each one independently. So one
            // setting can mix enterprise values and system-default values.
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_total)) enterpriseCounterSetting.oid_total = backUpCounterSetting.oid_total;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_total_bw)) enterpriseCounterSetting.oid_total_bw = backUpCounterSetting.oid_total_bw;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_copy_bw)) enterpriseCounterSetting.oid_copy_bw = backUpCounterSetting.oid_copy_bw;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_print_bw)) enterpriseCounterSetting.oid_print_bw = backUpCounterSetting.oid_print_bw;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_fax_bw)) enterpriseCounterSetting.oid_fax_bw = backUpCounterSetting.oid_fax_bw;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_large_bw)) enterpriseCounterSetting.oid_large_bw = backUpCounterSetting.oid_large_bw;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_small_bw)) enterpriseCounterSetting.oid_small_bw = backUpCounterSetting.oid_small_bw;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_total_color)) enterpriseCounterSetting.oid_total_color = backUpCounterSetting.oid_total_color;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_copy_color)) enterpriseCounterSetting.oid_copy_color = backUpCounterSetting.oid_copy_color;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_print_color)) enterpriseCounterSetting.oid_print_color = backUpCounterSetting.oid_print_color;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_fax_color)) enterpriseCounterSetting.oid_fax_color = backUpCounterSetting.oid_fax_color;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_large_color)) enterpriseCounterSetting.oid_large_color = backUpCounterSetting.oid_large_color;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_small_color)) enterpriseCounterSetting.oid_small_color = backUpCounterSetting.oid_small_color;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_total_duplex)) enterpriseCounterSetting.oid_total_duplex = backUpCounterSetting.oid_total_duplex;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_total_scan)) enterpriseCounterSetting.oid_total_scan = backUpCounterSetting.oid_total_scan;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_total_fax)) enterpriseCounterSetting.oid_total_fax = backUpCounterSetting.oid_total_fax;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_total_print)) enterpriseCounterSetting.oid_total_print = backUpCounterSetting.oid_total_print;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_total_copy)) enterpriseCounterSetting.oid_total_copy = backUpCounterSetting.oid_total_copy;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_total_a3)) enterpriseCounterSetting.oid_total_a3 = backUpCounterSetting.oid_total_a3;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_a3_bw)) enterpriseCounterSetting.oid_a3_bw = backUpCounterSetting.oid_a3_bw;
            if (string.IsNullOrEmpty(enterpriseCounterSetting.oid_a3_color)) enterpriseCounterSetting.oid_a3_color = backUpCounterSetting.oid_a3_color;

            // Trimming runs after the fill, so values copied from the backup are normalized too.
            enterpriseCounterSetting.oid_sn = CutLastDot(enterpriseCounterSetting.oid_sn);
            enterpriseCounterSetting.oid_manufacturer = CutLastDot(enterpriseCounterSetting.oid_manufacturer);
            enterpriseCounterSetting.oid_mac = CutLastDot(enterpriseCounterSetting.oid_mac);
            enterpriseCounterSetting.oid_model = CutLastDot(enterpriseCounterSetting.oid_model);
            enterpriseCounterSetting.oid_output = CutLastDot(enterpriseCounterSetting.oid_output);
            enterpriseCounterSetting.oid_name = CutLastDot(enterpriseCounterSetting.oid_name);
            enterpriseCounterSetting.oid_firmware_date = CutLastDot(enterpriseCounterSetting.oid_firmware_date);
            enterpriseCounterSetting.oid_status = CutLastDot(enterpriseCounterSetting.oid_status);
            enterpriseCounterSetting.oid_status_description_root = CutLastDot(enterpriseCounterSetting.oid_status_description_root);
            enterpriseCounterSetting.oid_consumable_supply_root = CutLastDot(enterpriseCounterSetting.oid_consumable_supply_root);
            enterpriseCounterSetting.oid_consumable_maxcapcity_root = CutLastDot(enterpriseCounterSetting.oid_consumable_maxcapcity_root);
            enterpriseCounterSetting.oid_consumable_level_root = CutLastDot(enterpriseCounterSetting.oid_consumable_level_root);

            // The counter OIDs get the same single trailing-dot trim as the identification OIDs
            // above.
            enterpriseCounterSetting.oid_total = CutLastDot(enterpriseCounterSetting.oid_total);
            enterpriseCounterSetting.oid_total_bw = CutLastDot(enterpriseCounterSetting.oid_total_bw);
            enterpriseCounterSetting.oid_copy_bw = CutLastDot(enterpriseCounterSetting.oid_copy_bw);
            enterpriseCounterSetting.oid_print_bw = CutLastDot(enterpriseCounterSetting.oid_print_bw);
            enterpriseCounterSetting.oid_fax_bw = CutLastDot(enterpriseCounterSetting.oid_fax_bw);
            enterpriseCounterSetting.oid_large_bw = CutLastDot(enterpriseCounterSetting.oid_large_bw);
            enterpriseCounterSetting.oid_small_bw = CutLastDot(enterpriseCounterSetting.oid_small_bw);
            enterpriseCounterSetting.oid_total_color = CutLastDot(enterpriseCounterSetting.oid_total_color);
            enterpriseCounterSetting.oid_copy_color = CutLastDot(enterpriseCounterSetting.oid_copy_color);
            enterpriseCounterSetting.oid_print_color = CutLastDot(enterpriseCounterSetting.oid_print_color);
            enterpriseCounterSetting.oid_fax_color = CutLastDot(enterpriseCounterSetting.oid_fax_color);
            enterpriseCounterSetting.oid_large_color = CutLastDot(enterpriseCounterSetting.oid_large_color);
            enterpriseCounterSetting.oid_small_color = CutLastDot(enterpriseCounterSetting.oid_small_color);
            enterpriseCounterSetting.oid_total_duplex = CutLastDot(enterpriseCounterSetting.oid_total_duplex);
            enterpriseCounterSetting.oid_total_scan = CutLastDot(enterpriseCounterSetting.oid_total_scan);
            enterpriseCounterSetting.oid_total_fax = CutLastDot(enterpriseCounterSetting.oid_total_fax);
            enterpriseCounterSetting.oid_total_print = CutLastDot(enterpriseCounterSetting.oid_total_print);
            enterpriseCounterSetting.oid_total_copy = CutLastDot(enterpriseCounterSetting.oid_total_copy);
            enterpriseCounterSetting.oid_total_a3 = CutLastDot(enterpriseCounterSetting.oid_total_a3);
            enterpriseCounterSetting.oid_a3_bw = CutLastDot(enterpriseCounterSetting.oid_a3_bw);
            enterpriseCounterSetting.oid_a3_color = CutLastDot(enterpriseCounterSetting.oid_a3_color);

            #endregion
        }

        /// <summary>
        /// Returns the OID without one trailing dot. Null and empty input come back unchanged.
        /// </summary>
        private static string CutLastDot(string oid)
        {
            if (!string.IsNullOrEmpty(oid) && oid.EndsWith("."))
                oid = oid.Substring(0, oid.Length - 1);

            return oid;
        }
    }
}
