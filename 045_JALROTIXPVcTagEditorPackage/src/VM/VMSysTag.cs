/*
 * Plain holder for a system tag's name, access and description, filled by the constructor but
 * writable afterwards, with no change notification.
 */
namespace JALROTIX.PVcTagEditorPackage.VM
{
    using JALROTIX.CommonLibrary.Designtime.ComponentModel;

    using ServerExplorer;

    public class VMSysTag
    {
        public VMSysTag(string name, string access, string desc)
        {
            this.TagName = name;
            this.Access = access;
            this.Description = desc;
        }

        /// <summary>
        /// Each attribute pairs the string resource class with a key for the property's display
        /// name.
        /// </summary>
        [DisplayNameExAttribute(typeof(PVcTagEditorPkgStrRes), "TagName")]
        public string TagName { get; set; }

        [DisplayNameExAttribute(typeof(PVcTagEditorPkgStrRes), "Access")]
        public string Access { get; set; }

        [DisplayNameExAttribute(typeof(PVcTagEditorPkgStrRes), "Description")]
        public string Description { get; set; }
    }
}
