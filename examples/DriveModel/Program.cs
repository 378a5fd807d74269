// Plays the caller of the drive data model: parses a drive id, finds the next free address and
// resolves a module id through the device catalog read from
// CommonProgramFiles\Fenlevio\MELVIZA\Config2\ (under Mono: /Fenlevio/MELVIZA/Config2/, MONO_IOMAP=all).
// Usage: DriveModel.exe id T3-S1-B1-F2A-C0-G5-R103-M4-m2 | address 10.0.0.5 10.0.0.5 10.0.0.6 | catalog T7E-S1
//        | dsi-id [path] | dsi-node | dsi-param <number> [value]   (a DSI drive of the FenleRo stand-in, default
//        AB_ETH-1\127.0.0.2, set with FENLERO_SIM_DEVICES=AB_ETH-1\127.0.0.2:DSI)
//        | dpi-node [path]   (a DPI drive, default AB_ETH-1\127.0.0.3, set with FENLERO_SIM_DEVICES=AB_ETH-1\127.0.0.3:DPI)
using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive;

static class Program
{
    static List<ModuleCatalogIdPart> Parts(string text)
    {
        var parts = new List<ModuleCatalogIdPart>();
        // Each dash-separated part must parse, or an ArgumentException names the bad part; "T3-S1"
        // gives two parts.
        foreach (var s in text.Split('-'))
        {
            ModuleCatalogIdPart part;
            if (!ModuleCatalogIdPart.TryParse(s, out part)) throw new ArgumentException("bad id part " + s);
            parts.Add(part);
        }
        return parts;
    }

    static string Show(ResultInfo result, object data)
    {
        // A success with no data prints "none"; otherwise the data's type name is shown.
        return result.IsSuccess ? (data == null ? "none" : data.GetType().FullName) : "error: " + result.ErrorMessage.WholeMessage;
    }

    static int Main(string[] args)
    {
        // The dsi- commands and dpi-node work without a second argument; every other command needs
        // one, or usage is printed with exit code 1.
        if (args.Length < 1 || (args.Length < 2 && !args[0].StartsWith("dsi-") && args[0] != "dpi-node")) { Console.WriteLine("usage: id <id> | address <start> <used...> | catalog <id> | dsi-id [path] | dsi-node | dsi-param <number> [value] | dpi-node [path]"); return 1; }
        switch (args[0])
        {
            case "dsi-id":
                return DsiDrive.Identify(args.Length > 1 ? args[1] : DsiDrive.DefaultPath);
            case "dsi-node":
                return DsiDrive.Node();
            case "dpi-node":
                return DpiDrive.Node(args.Length > 1 ? args[1] : DpiDrive.DefaultPath);
            case "dsi-param":
                // The value is optional and null when absent; ushort.Parse throws on text that is
                // not a number from 0 to 65535.
                return DsiDrive.Parameter(ushort.Parse(args[1]), args.Length > 2 ? ushort.Parse(args[2]) : null);
            case "id":
                var id = DpiId.CreateId(Parts(args[1]));
                Console.WriteLine("brand {0}, family {1}, config {2}, version {3}, custom {4}", id.BrandCode, id.FamilyCode, id.ConfigCode, id.NormalVersion, id.CustomVersion);
                Console.WriteLine("parts " + string.Join("-", id.AllIdParts));
                StdDrvLanguage language;
                if (StdDrvHelper.TryGetLanguageForLcid(System.Globalization.CultureInfo.CurrentUICulture.LCID, out language))
                    Console.WriteLine("language " + language.ToLocalString());
                return 0;
            case "address":
                IPv4Address start;
                IPv4Address.TryParse(args[1], out start);
                var used = args.Skip(2).Select(a => { IPv4Address ip; IPv4Address.TryParse(a, out ip); return new NodeAddress(NodeAddress.EthernetIPNodeTypeGuid, ip); }).ToList();
                Console.WriteLine("next free " + NodeAddress.GetNextAvailableIPAddress(start, used));
                return 0;
            case "catalog":
                var moduleId = new UnknownId(Parts(args[1]));
                var node = ObjectCatalog.GetNode(moduleId);
                Console.WriteLine("node: " + Show(node.ResultInfo, node.ResponseData));
                var data = ObjectCatalog.GetModuleData(moduleId);
                // When the lookup fails, the loop runs once with null data so the error message is
                // still printed.
                foreach (var d in data.ResultInfo.IsSuccess ? data.ResponseData.Cast<object>() : new object[] { null })
                    Console.WriteLine("module data: " + Show(data.ResultInfo, d));
                var page = ObjectCatalog.GetMainPage(moduleId);
                Console.WriteLine("main page: " + Show(page.ResultInfo, page.ResponseData));
                // The exit code depends only on the node lookup: 0 when it succeeds, 2 when it
                // fails.
                return node.ResultInfo.IsSuccess ? 0 : 2;
        }
        // An unknown command exits with 1, the same code as the usage message.
        return 1;
    }
}
