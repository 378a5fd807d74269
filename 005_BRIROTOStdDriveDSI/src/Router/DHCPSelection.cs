namespace BRIROTO.StdDrive.DSI.Router
{
    /// <summary>
    /// Parameters is zero, so an unset selection means addresses come from parameters.
    /// </summary>
    public enum DHCPSelection
    {
        Parameters = 0,

        BootP,

        DHCP,

        Manual = Parameters // the name 118 reads: the address set by hand in the parameters
    } // end enum DHCPSelection


}
