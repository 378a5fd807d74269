/*
 * Writes a device's definition into .ddb structured-storage files under a base path, one file per
 * display language, in folders named by brand, language, family and firmware version.
 * ExportToDdbFile picks a branch by whether the primary module's id is a DpiSiId, DpiId or DsiId,
 * and loads one language. It then builds the relative file name and creates the file, writing the
 * base device definition and one or two port sub-storages chosen by id kind, family code and a
 * support bit. Finally it calls itself with the next available language until the list runs out.
 * Dual-port devices go through SaveDualPorts instead, which writes one file per port in that
 * port's current language; ParseUdcPort and ParseDpiPort turn the module or port into the port
 * data each file stores.
 */
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseFile;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.DisplayLanguage;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.StdDrive.DSI;
using ElnoVan;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace BRIROTO.StdDrive.StdDriveConnections
{
    /// <summary>
    /// Connection Class for file operations with ddb files
    /// </summary>
    public partial class DdbFileConnection : FileConnection, IDdbFileConnection
    {
        /// <summary>
        /// Save SD data in ddb file
        /// </summary>
        /// <param name="basePath">target base path</param>
        /// <param name="node">node object</param>
        /// <param name="lang">language object</param>
        public ResultInfo ExportToDdbFile(string basePath, INode node, StdDrvLanguage lang)
        {
            // baseLanguage ends up holding the language for the next recursive call. Each branch
            // that reaches the file write reassigns it, and the value 0xFF means no further
            // language remains.
            StdDrvLanguage baseLanguage = lang;
            // The three casts are tried as alternatives, and the branches below test them in the
            // order DpiSiId, DpiId, DsiId, so an id that matches more than one cast takes the
            // first matching branch.
            DpiId dpiId = node.PrimaryModule.ModuleID as DpiId;
            DpiSiId dpiSiId = node.PrimaryModule.ModuleID as DpiSiId;
            DsiId dsiId = node.PrimaryModule.ModuleID as DsiId;
            Module module = node.PrimaryModule;

            string filename = string.Empty;
            if (dpiSiId != null)
            {
                IDpiDisplayLanguage dpiDisplayLang;

                if (!module.Data_TryGetValue(out dpiDisplayLang))
                {
                    return new ResultInfo(new ResultInfoErrorText("Failed to Create Device Definition",
                        "Couldn't get IDpiDisplayLanguage from module"));
                }

                // Dual-port devices take a separate path. SaveDualPorts writes one file per port
                // and its result is returned directly, so no language stepping or recursion
                // happens for them.
                var dualPorts = GetDualPortsForId(dpiSiId, null, node);
                if (dualPorts.ResultInfo.IsSuccess && dualPorts.ResponseData.Count > 0)
                {
                    return SaveDualPorts(dualPorts.ResponseData, basePath);
                }

                // An id with version 0.0 is reported as success without writing any file.
                if (dpiSiId.Version.Major == 0 && dpiSiId.Version.Minor == 0)
                {
                    return ResultInfo.GetSuccessResult();
                }

                // A requested language the device lacks falls back to the first available one, so
                // the stepping below then covers every available language.
                if (!dpiDisplayLang.AvailableLanguages.Contains(lang))
                {
                    lang = dpiDisplayLang.AvailableLanguages[0];
                }

                //Load default language
                var curLang = dpiDisplayLang.AvailableLanguages.IndexOf(lang);
                // Each call exports exactly one language, and the index after it picks the
                // language for the recursive call at the end. Example: with available languages
                // [A, B, C] and lang B, this call writes B and sets baseLanguage to C. The
                // recursive call writes C, then index 3 reaches the count of 3, so the chain stops
                // with 0xFF. Languages before the requested one are never written.
                dpiDisplayLang.LoadLanguage(dpiDisplayLang.AvailableLanguages[curLang]);
                //Increment to next locale and check if it is beyond range. Reset value to 0xFF
                curLang += 1;
                if (curLang >= dpiDisplayLang.AvailableLanguages.Count)
                {
                    baseLanguage = (StdDrvLanguage)0xFF;
                }
                else
                {
                    baseLanguage = dpiDisplayLang.AvailableLanguages[curLang];
                }

                // The path segments are B_ brand, L_ language, F_ family and custom code, H_ host
                // family, custom code, version and config, then FW version and config. Hex fields
                // use four upper-case digits and version parts three decimal digits. For example,
                // family 0x12 with custom code 0x3 gives F_00120003, and version 2.10 gives
                // 002010. The language is cast to byte first, so it always prints as 00 followed
                // by two hex digits.
                filename = string.Format("B_{0}\\L_{1}\\F_{2}{3}\\H_{4}{5}{6}{7}{8}\\FW{9}{10}{11}.ddb",
                    ((int)dpiSiId.BrandCode).ToString("X4", CultureInfo.InvariantCulture),	// B_2801
                    ((byte)lang).ToString("X4", CultureInfo.InvariantCulture),		// L_0201
                    dpiSiId.FamilyCode.ToString("X4", CultureInfo.InvariantCulture),// F_EF00(base) / F_EF03(app)
                    dpiSiId.CustomCode.ToString("X4", CultureInfo.InvariantCulture),

                    dpiSiId.HostId.FamilyCode.ToString("X4", CultureInfo.InvariantCulture),	// H_EF00(wrt)
                    dpiSiId.HostId.CustomCode.ToString("X4", CultureInfo.InvariantCulture),

                    dpiSiId.HostId.Version.Major.ToString("d3", CultureInfo.InvariantCulture),	// H_EF00_001006 - node version
                    dpiSiId.HostId.Version.Minor.ToString("d3", CultureInfo.InvariantCulture),	// version
                    dpiSiId.HostId.ConfigCode.ToString("X4", CultureInfo.InvariantCulture),

                    dpiSiId.Version.Major.ToString("d3", CultureInfo.InvariantCulture),					// FW001
                    dpiSiId.Version.Minor.ToString("d3", CultureInfo.InvariantCulture),
                    dpiSiId.ConfigCode.ToString("X4", CultureInfo.InvariantCulture));	// 8000
            }
            else if (dpiId != null)
            {
                // Only DpiId devices with family code 0xA0 are checked for dual ports; any other
                // family goes straight to the single-file export.
                if (dpiId.FamilyCode == 0xA0)
                {
                    var dualPorts = GetDualPortsForId(null, dpiId, node);
                    if (dualPorts.ResultInfo.IsSuccess && dualPorts.ResponseData.Count > 0)
                    {
                        return SaveDualPorts(dualPorts.ResponseData, basePath);
                    }
                }

                IDpiDisplayLanguage dpiDisplayLang;

                if (!module.Data_TryGetValue(out dpiDisplayLang))
                {
                    return new ResultInfo(new ResultInfoErrorText("Failed to Create Device Definition",
                        "Couldn't get IDpiDisplayLanguage from module"));
                }

                // This uses the same fallback to the first language and the same
                // one-language-per-call stepping as the DpiSiId branch.
                if (!dpiDisplayLang.AvailableLanguages.Contains(lang))
                {
                    lang = dpiDisplayLang.AvailableLanguages[0];
                }

                //Load default language
                var curLang = dpiDisplayLang.AvailableLanguages.IndexOf(lang);
                dpiDisplayLang.LoadLanguage(dpiDisplayLang.AvailableLanguages[curLang]);
                //Increment to next locale and check if it is beyond range. Reset value to 0xFF
                curLang += 1;
                if (curLang >= dpiDisplayLang.AvailableLanguages.Count)
                {
                    baseLanguage = (StdDrvLanguage)0xFF;
                }
                else
                {
                    baseLanguage = dpiDisplayLang.AvailableLanguages[curLang];
                }

                // Without a host id the path has no H_ level: B_ brand, L_ language, F_ family and
                // custom code, then FW major, minor and config code.
                filename = string.Format("B_{0}\\L_{1}\\F_{2}{3}\\FW{4}{5}{6}.ddb",
                    ((int)dpiId.BrandCode).ToString("X4", CultureInfo.InvariantCulture),
                    ((byte)lang).ToString("X4", CultureInfo.InvariantCulture),
                    dpiId.FamilyCode.ToString("X4", CultureInfo.InvariantCulture),
                    dpiId.CustomCode.ToString("X4", CultureInfo.InvariantCulture),
                    dpiId.Version.Major.ToString("d3", CultureInfo.InvariantCulture),
                    dpiId.Version.Minor.ToString("d3", CultureInfo.InvariantCulture),
                    dpiId.ConfigCode.ToString("X4", CultureInfo.InvariantCulture));
            }
            else if (dsiId != null)
            {
                // DsiId modules keep their language data in IDsiDisplayLanguage rather than the
                // DPI interface, but they follow the same steps and have no dual-port check.
                IDsiDisplayLanguage dsiDisplayLang;

                if (!module.Data_TryGetValue(out dsiDisplayLang))
                {
                    return new ResultInfo(new ResultInfoErrorText("Failed to Create Device Definition",
                        "Couldn't get IDsiDisplayLanguage from module"));
                }

                if (!dsiDisplayLang.AvailableLanguages.Contains(lang))
                {
                    lang = dsiDisplayLang.AvailableLanguages[0];
                }

                //Load default language
                var curLang = dsiDisplayLang.AvailableLanguages.IndexOf(lang);
                dsiDisplayLang.LoadLanguage(dsiDisplayLang.AvailableLanguages[curLang]);
                //Increment to next locale and check if it is beyond range. Reset value to 0xFF
                curLang += 1;
                if (curLang >= dsiDisplayLang.AvailableLanguages.Count)
                {
                    baseLanguage = (StdDrvLanguage)0xFF;
                }
                else
                {
                    baseLanguage = dsiDisplayLang.AvailableLanguages[curLang];
                }

                filename = string.Format("B_{0}\\L_{1}\\F_{2}{3}\\FW{4}{5}{6}.ddb",
                    ((int)dsiId.BrandCode).ToString("X4", CultureInfo.InvariantCulture),
                    ((byte)lang).ToString("X4", CultureInfo.InvariantCulture),
                    dsiId.FamilyCode.ToString("X4", CultureInfo.InvariantCulture),
                    dsiId.CustomCode.ToString("X4", CultureInfo.InvariantCulture),
                    dsiId.Version.Major.ToString("d3", CultureInfo.InvariantCulture),
                    dsiId.Version.Minor.ToString("d3", CultureInfo.InvariantCulture),
                    dsiId.ConfigCode.ToString("X4", CultureInfo.InvariantCulture));
            }
            else
            {
                // Any other id type cannot be exported, and no file is created.
                return new ResultInfo(new ResultInfoErrorText("Invalid Device", "Not a valid device for ddb export"));
            }

            // Port data is parsed before the file is created, so a parse failure leaves nothing on
            // disk.
            var portInfo = ParseUdcPort(module);
            var result = portInfo.ResultInfo;
            if (!result.IsSuccess)
            {
                return result;
            }

            // Create returns a pair of storages. Value2 receives the device definition and the
            // port sub-storages, and Value1 is committed last with the lock-release flag. storage
            // starts as null so the finally block can tell whether Create returned anything.
            ResponseMessage<ValuePair<MfcStorage, MfcStorage>> storage = null;
            try
            {
                storage = Create(Path.Combine(basePath, filename));
                result = storage.ResultInfo;
                if (!result.IsSuccess)
                {
                    return result;
                }

                // The base device definition goes into Value2 before any port storage. An error
                // here returns before the commits at the end, while the finally block still
                // disposes both storages.
                result = SaveBaseDeviceDefinition(module, storage.ResponseData.Value2);
                if (!result.IsSuccess)
                {
                    return result;
                }

                // Which port sub-storages are written depends on the id kind. A DsiId gets port 0
                // when its family code is neither 0x00 nor 0xFF, then always port 255.
                if (dsiId != null)
                {
                    if (dsiId.FamilyCode != 0x00 && dsiId.FamilyCode != 0xFF)
                    {
                        using (MfcStorage port0Storage = CreatePortStorage(0, storage.ResponseData.Value2))
                        {
                            result = SavePortToStorage(port0Storage, portInfo.ResponseData);

                            // The commit runs whether or not the save succeeded. The result is
                            // checked only after the using block has disposed the port storage.
                            port0Storage.Commit(CommitFlags.STGC_ONLYIFCURRENT);
                        }
                        if (!result.IsSuccess)
                        {
                            return result;
                        }
                    }
                    using (MfcStorage port255Storage = CreatePortStorage(255, storage.ResponseData.Value2))
                    {
                        result = SavePortToStorage(port255Storage, portInfo.ResponseData);

                        port255Storage.Commit(CommitFlags.STGC_ONLYIFCURRENT);
                    }
                    if (!result.IsSuccess)
                    {
                        return result;
                    }
                }
                else if (dpiSiId != null)
                {
                    // DpiSiId devices get only the port 255 sub-storage.
                    using (MfcStorage port255Storage = CreatePortStorage(255, storage.ResponseData.Value2))
                    {
                        result = SavePortToStorage(port255Storage, portInfo.ResponseData);

                        port255Storage.Commit(CommitFlags.STGC_ONLYIFCURRENT);
                    }

                    if (!result.IsSuccess)
                    {
                        return result;
                    }
                }
                else if (dpiId != null)
                {
                    // For a DpiId with the WirelessConfigNotForPort bit set and a family code
                    // other than 0x00, 0xFF and 0x61, both port 0 and port 255 are written.
                    if (node.PrimaryModule.Data_GetValue<IDpiDeviceInfoClass>().SupportBits.ConstantOptions.IsBitSetUInt64(
                            DpiProductSupportOptions.WirelessConfigNotForPort) && dpiId.FamilyCode != 0x00 &&
                        dpiId.FamilyCode != 0xFF && dpiId.FamilyCode != 0x61)
                    {
                        using (MfcStorage port0Storage = CreatePortStorage(0, storage.ResponseData.Value2))
                        {
                            result = SavePortToStorage(port0Storage, portInfo.ResponseData);

                            port0Storage.Commit(CommitFlags.STGC_ONLYIFCURRENT);
                        }
                        if (!result.IsSuccess)
                        {
                            return result;
                        }

                        using (MfcStorage port255Storage = CreatePortStorage(255, storage.ResponseData.Value2))
                        {
                            result = SavePortToStorage(port255Storage, portInfo.ResponseData);

                            port255Storage.Commit(CommitFlags.STGC_ONLYIFCURRENT);
                        }
                        if (!result.IsSuccess)
                        {
                            return result;
                        }
                    }
                    else if (node.PrimaryModule.Data_GetValue<IDpiDeviceInfoClass>().SupportBits.ConstantOptions.
                                 IsBitSetUInt64(DpiProductSupportOptions.WirelessConfigNotForPort) ||
                             dpiId.FamilyCode == 0x00 ||
                             dpiId.FamilyCode == 0xFF)
                    {
                        // This branch is reached when the bit is set with family 0x61, or when the
                        // family is 0x00 or 0xFF whatever the bit. Only port 255 is written; for
                        // example, bit set with family 0x61 lands here.
                        using (MfcStorage port255Storage = CreatePortStorage(255, storage.ResponseData.Value2))
                        {
                            result = SavePortToStorage(port255Storage, portInfo.ResponseData);

                            port255Storage.Commit(CommitFlags.STGC_ONLYIFCURRENT);
                        }

                        if (!result.IsSuccess)
                        {
                            return result;
                        }
                    }
                    else
                    {
                        // This branch is reached when the bit is clear and the family is neither
                        // 0x00 nor 0xFF, including 0x61. Only port 0 is written.
                        using (MfcStorage port0Storage = CreatePortStorage(0, storage.ResponseData.Value2))
                        {
                            result = SavePortToStorage(port0Storage, portInfo.ResponseData);

                            port0Storage.Commit(CommitFlags.STGC_ONLYIFCURRENT);
                        }
                        if (!result.IsSuccess)
                        {
                            return result;
                        }
                    }
                }

                // The commits run only when every save succeeded: Value2 first, then Value1 with
                // the lock-release flag.
                storage.ResponseData.Value2.Commit();
                storage.ResponseData.Value1.Commit(CommitFlags.STGC_RELEASESTGLOCK);
            }
            finally
            {
                // This runs on every exit from the try block, including the early returns, so both
                // storages are disposed even when nothing was committed. It is skipped when Create
                // was not reached or its ResponseData is null.
                if (storage.IsNotNull() && storage.ResponseData.IsNotNull())
                {
                    storage.ResponseData.Value1.Dispose();
                    storage.ResponseData.Value2.Dispose();
                    storage = null;
                }
            }

            // Recursion ends when no next language remains. Otherwise the same export runs again
            // for the next language, so the recursion depth equals the number of language files
            // written.
            if ((byte)baseLanguage == 0xFF)
            {
                return ResultInfo.GetSuccessResult();
            }

            return ExportToDdbFile(basePath, node, baseLanguage);
        }

        /// <summary>
        /// Writes one file per dual port and stops at the first failure, leaving the files already
        /// written for earlier ports in place. An empty list writes nothing and returns success.
        /// </summary>
        private ResultInfo SaveDualPorts(List<DpiPort> list, string basePath)
        {
            string filename = string.Empty;

            foreach (var port in list)
            {
                // These are direct casts: the Virtual module must have a DpiSiId and the Real
                // module a DpiId, otherwise an InvalidCastException is thrown.
                var dpiSiId = (DpiSiId)port.Virtual.ModuleID;
                var dpiId = (DpiId)port.Real.ModuleID;

                IDpiDisplayLanguage dpiDisplayLang;

                // The language is the default module's CurrentLanguage as it stands. No language
                // is loaded here, and only that one language is written for each port.
                if (!port.DefaultModule.Data_TryGetValue(out dpiDisplayLang))
                {
                    return new ResultInfo(new ResultInfoErrorText("Failed to Create Device Definition",
                        "Couldn't get IDpiDisplayLanguage from module"));
                }

                // The brand, family, custom code and firmware fields come from the Real id, while
                // the H_ host segment comes from the Virtual id's HostId.
                filename = string.Format("B_{0}\\L_{1}\\F_{2}{3}\\H_{4}{5}{6}{7}{8}\\FW{9}{10}{11}.ddb",
                    ((int)dpiId.BrandCode).ToString("X4", CultureInfo.InvariantCulture),	// B_2801
                    ((byte)dpiDisplayLang.CurrentLanguage).ToString("X4", CultureInfo.InvariantCulture),			// L_0201
                    dpiId.FamilyCode.ToString("X4", CultureInfo.InvariantCulture),// F_EF00(base) / F_EF03(app)
                    dpiId.CustomCode.ToString("X4", CultureInfo.InvariantCulture),

                    dpiSiId.HostId.FamilyCode.ToString("X4", CultureInfo.InvariantCulture),	// H_EF00(wrt)
                    dpiSiId.HostId.CustomCode.ToString("X4", CultureInfo.InvariantCulture),

                    dpiSiId.HostId.Version.Major.ToString("d3", CultureInfo.InvariantCulture),	// H_EF00_001006 - node version
                    dpiSiId.HostId.Version.Minor.ToString("d3", CultureInfo.InvariantCulture),	// version
                    dpiSiId.HostId.ConfigCode.ToString("X4", CultureInfo.InvariantCulture),

                    dpiId.Version.Major.ToString("d3", CultureInfo.InvariantCulture),					// FW001
                    dpiId.Version.Minor.ToString("d3", CultureInfo.InvariantCulture),
                    dpiId.ConfigCode.ToString("X4", CultureInfo.InvariantCulture));	// 8000

                // Port data is parsed from the port object directly rather than through
                // ParseUdcPort.
                var portInfo = ParseDpiPort(port);
                var result = portInfo.ResultInfo;
                if (!result.IsSuccess)
                {
                    return result;
                }

                ResponseMessage<ValuePair<MfcStorage, MfcStorage>> storage = null;
                try
                {
                    storage = Create(Path.Combine(basePath, filename));
                    result = storage.ResultInfo;
                    if (!result.IsSuccess)
                    {
                        return result;
                    }

                    // The base definition is taken from the Real module, and every dual port gets
                    // only the port 255 sub-storage.
                    result = SaveBaseDeviceDefinition(port.Real, storage.ResponseData.Value2);
                    if (!result.IsSuccess)
                    {
                        return result;
                    }

                    using (MfcStorage port255Storage = CreatePortStorage(255, storage.ResponseData.Value2))
                    {
                        result = SavePortToStorage(port255Storage, portInfo.ResponseData);

                        port255Storage.Commit(CommitFlags.STGC_ONLYIFCURRENT);
                    }

                    if (!result.IsSuccess)
                    {
                        return result;
                    }


                    // This uses the same commit and dispose order as ExportToDdbFile. storage is
                    // declared inside the loop, so each port's file is disposed before the next
                    // one is created.
                    storage.ResponseData.Value2.Commit();
                    storage.ResponseData.Value1.Commit(CommitFlags.STGC_RELEASESTGLOCK);
                }
                finally
                {
                    if (storage.IsNotNull() && storage.ResponseData.IsNotNull())
                    {
                        storage.ResponseData.Value1.Dispose();
                        storage.ResponseData.Value2.Dispose();
                        storage = null;
                    }
                }
            }

            return ResultInfo.GetSuccessResult();
        }
        /// <summary>
        /// Chooses the port parser by id type. A DpiId module asks its node, which is cast to
        /// IDpiNode, for its port and parses that port, while a DsiId module is parsed directly.
        /// Any other id returns an Invalid Device error.
        /// </summary>
        private ResponseMessage<DdbPortInfo> ParseUdcPort(Module module)
        {
            if ((module.ModuleID as DpiId).IsNotNull())
            {
                bool success;
                return ParseDpiPort(((IDpiNode)module.Node).GetPort(module, out success));
            }
            if ((module.ModuleID as DsiId).IsNotNull())
            {
                return ParseDsiPort(module);
            }

            return new ResponseMessage<DdbPortInfo>(new ResultInfo(
                new ResultInfoErrorText("Invalid Device", "Not a valid device for ddb export")));

        }
    }
}
