/*
 * Signature for handlers that get a tag property's name, old value and new value.
 */
namespace JALROTIX.PVcTagEditorPackage.VM
{
    public delegate void TagPropertyChangedEventHandler(object sender, TagPropertyChangedEventArgs e);
}
