using System;
using System.IO;
using System.Linq;
using BRIROTO.DataModel;
using ElnoVan;
using Xunit;

namespace DriveModel.Tests
{
    public class CatalogTests
    {
        // Where the catalog reads its tree: CommonProgramFiles + \Fenlevio\MELVIZA\Config2\ (Mono: an
        // empty CommonProgramFiles, MONO_IOMAP=all).
        const string Config = "/Fenlevio/MELVIZA/Config2/";
        const string Info = "<Information><ParserRev>2</ParserRev>{0}</Information>";

        static string Why(BRIROTO.BasicObjects.ResultInfo result)
        {
            var e = result as BRIROTO.BasicObjects.ExceptionResult;
            return e != null ? e.Exception.ToString() : result.ErrorMessage.WholeMessage;
        }

        static uint LevelHash(params ModuleCatalogIdPart[] parts)
        {
            uint hash = 0;
            foreach (var part in parts)
                hash = (uint)IntHashAlgorithm.GetHashCode(new object[] { part }, (int)hash);
            return hash;
        }

        static void WriteLevel(string dir, uint hash, string prefix, string content)
        {
            Directory.CreateDirectory(Config + dir);
            File.WriteAllText(Config + dir + "/" + prefix + hash.ToString("X8") + ".iux", string.Format(Info, content));
        }

        static readonly ModuleCatalogIdPart t = new ModuleCatalogIdPart('T', 0x7E);
        static readonly ModuleCatalogIdPart s = new ModuleCatalogIdPart('S', 1);

        // A catalog holding one device level, T7E-S1, whose node, module data and main page are
        // types of this code base.
        static UnknownId MakeCatalog()
        {
            uint hash = LevelHash(t, s);
            // the common file as it ships with the data model
            Directory.CreateDirectory(Config);
            File.Copy(Path.Combine(Path.GetDirectoryName(new Uri(typeof(CatalogTests).Assembly.CodeBase).LocalPath), "DataModelInfo.iux"), Config + "DataModelInfo.iux", true);
            WriteLevel("T7E/S1", hash, "N_", "<Node Type=\"BRIROTO.DataModel.TempNode\" Assembly=\"BRIROTO.DataModel\" />");
            WriteLevel("T7E/S1", hash, "D_", "<Data ID=\"2AD6E144-C481-4C7F-8CD4-2961010C8DAC\"><Revision Ver=\"0.0\" Type=\"BRIROTO.DataModel.AddIns.ManualsClass\" Assembly=\"BRIROTO.DataModel.AddIns\" /></Data>");
            WriteLevel("T7E/S1", hash, "G_", "<MainPage Type=\"BRIROTO.GUI.Utilities.PrintButton\" Assembly=\"BRIROTO.GUI.Utilities\" />");

            return new UnknownId(new[] { t, s });
        }

        [Fact]
        public void ModuleIdResolvesToItsNodeModuleDataAndGuiTypes()
        {
            var id = MakeCatalog();
            var data = ObjectCatalog.GetModuleData(id);
            Assert.True(data.ResultInfo.IsSuccess, Why(data.ResultInfo));
            Assert.Equal("ManualsClass", data.ResponseData.Single().GetType().Name);

            var page = ObjectCatalog.GetMainPage(id);
            Assert.True(page.ResultInfo.IsSuccess, Why(page.ResultInfo));
            Assert.Equal("PrintButton", page.ResponseData.GetType().Name);

            var node = ObjectCatalog.GetNode(id);
            Assert.True(node.ResultInfo.IsSuccess, Why(node.ResultInfo));
            Assert.IsType<TempNode>(node.ResponseData);


            // an id the catalog does not hold gives the unsupported-device error
            var unknown = ObjectCatalog.GetNode(new UnknownId(new[] { t, new ModuleCatalogIdPart('S', 2) }));
            Assert.False(unknown.ResultInfo.IsSuccess);
        }
    }
}
