using System;
using System.IO;
using System.Linq;
using BRIROTO.DataModel;
using Xunit;

namespace DriveModel.Tests
{
    public class CatalogTests
    {
        // Where the catalog reads its tree: CommonProgramFiles + \Fenlevio\MELVIZA\Config2\ (Mono: an
        // empty CommonProgramFiles, MONO_IOMAP=all).
        const string Config = "/Fenlevio/MELVIZA/Config2/";

        /// <summary>
        /// Failure text for the asserts: the full exception, stack trace included, or else the
        /// whole error message.
        /// </summary>
        static string Why(BRIROTO.BasicObjects.ResultInfo result)
        {
            var e = result as BRIROTO.BasicObjects.ExceptionResult;
            return e != null ? e.Exception.ToString() : result.ErrorMessage.WholeMessage;
        }

        /// <summary>
        /// The part every id in these tests shares.
        /// </summary>
        static readonly ModuleCatalogIdPart t = new ModuleCatalogIdPart('T', 0x7E);

        // The catalog files as they ship with the data model (075 Config2, copied beside the tests), installed.
        static UnknownId InstallCatalog()
        {
            string shipped = Path.Combine(Path.GetDirectoryName(new Uri(typeof(CatalogTests).Assembly.CodeBase).LocalPath), "Config2");
            foreach (string file in Directory.GetFiles(shipped, "*.iux", SearchOption.AllDirectories))
            {
                // Keeps the path below the shipped folder, so subfolders are installed the same
                // way under Config.
                string target = Config + file.Substring(shipped.Length + 1);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                // Overwrite so that reruns replace the files of an earlier run.
                File.Copy(file, target, true);
            }

            // The module id the installed catalog is expected to hold.
            return new UnknownId(new[] { t, new ModuleCatalogIdPart('S', 1) });
        }

        [Fact]
        public void ModuleIdResolvesToItsNodeModuleDataAndGuiTypes()
        {
            var id = InstallCatalog();
            var data = ObjectCatalog.GetModuleData(id);
            Assert.True(data.ResultInfo.IsSuccess, Why(data.ResultInfo));
            Assert.Contains("DpiDeviceInfoClass", data.ResponseData.Select(d => d.GetType().Name));

            var page = ObjectCatalog.GetMainPage(id);
            Assert.True(page.ResultInfo.IsSuccess, Why(page.ResultInfo));
            Assert.Equal("DpiMainPage", page.ResponseData.GetType().Name);

            var node = ObjectCatalog.GetNode(id);
            Assert.True(node.ResultInfo.IsSuccess, Why(node.ResultInfo));
            Assert.Equal("DpiNode", node.ResponseData.GetType().Name);

            // an id the catalog does not hold gives the unsupported-device error
            var unknown = ObjectCatalog.GetNode(new UnknownId(new[] { t, new ModuleCatalogIdPart('S', 2) }));
            Assert.False(unknown.ResultInfo.IsSuccess);
        }
    }
}
