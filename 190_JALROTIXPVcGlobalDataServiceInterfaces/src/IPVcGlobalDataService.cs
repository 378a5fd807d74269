using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace JALROTIX.PVcGlobalDataService.Interfaces
{
    /// <summary>
    /// Service id of the global data service (proffered by the bridge package).
    /// </summary>
    [Guid("5B1A3E1C-3F0E-4C49-9E3A-2D7C1F6A9B01")]
    [ComVisible(true)]
    public interface SPVcGlobalDataService
    {
    }

    /// <summary>
    /// Lists of the open application's data that the property pickers offer.
    /// </summary>
    [Guid("7C2B4F2D-4A1F-4D5A-8F4B-3E8D2A7B0C12")]
    [ComVisible(true)]
    public interface IPVcGlobalDataService
    {
        void InitializeGlobalDataService();
        void GetFontList(out List<string> fontList);
        string GetScreenDisplayName(uint screenNum);
        void GetScreenNumberList(out List<uint> screenNumList);
        void GetTagList(out List<string> tagList);
        void GetAccessRightList(out List<string> rightList);
        void GetSystemImageList(out List<string> imageList);
        void GetAppImageList(out List<string> imageList);
        void GetApplicationName(out string applicationName);
        bool GetImageThumbnail(string imageName, out string imagePath);
        bool IsApplicationValid(out bool isValid);
        int GetMvRTEProcessNumber();
        bool GetCurrentApplicationSeries(ref int CurrentAppSeries);
    }
}
