namespace BRIROTO.ActionButton
{
    /// <summary>
    /// Generic function delgate; to be used to launch specific functions from action button derived classes
    /// </summary>
    public delegate void Function();
}
