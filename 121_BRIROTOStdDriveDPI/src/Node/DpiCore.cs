namespace BRIROTO.StdDrive.DPI.Node
{
    using System.Collections.Generic;
    using BRIROTO.BasicObjects;

    public interface IDpiPortManagement
    {
        /// <summary>
        /// Returns the peripheral deletion for the given port; the NoShuffle variant on the next
        /// line is separate so a caller can delete without the other ports being renumbered.
        /// </summary>
        ResponseMessage<IDpiDeletePeripheral>       GetDelete(int port);
        ResponseMessage<IDpiDeletePeripheral>       GetDeleteNoShuffle(int port);
        /// <summary>
        /// The overload without a port looks over all ports, while the one with a port is limited
        /// to that port.
        /// </summary>
        ResponseMessage<List<IDpiAddPeripheralInfo>> GetNewPeripherals();
        ResponseMessage<List<IDpiAddPeripheralInfo>> GetNewPeripherals(int port);
        ResponseMessage<List<IDpiMovePeripheral>>   GetAllPortsForPeripheral(int port);
        /// <summary>
        /// Move one port to a new port number
        /// </summary>
        /// <param name="toChange">Port info changed and original module data</param>
        ResultInfo                                   DoDisplace(IDpiPortDisplace toChange);
        /// <summary>
        /// Returns the port changes needed to bring the stored modules in line with the node; the
        /// result has the same shape DoDisplace takes, so it can be handed straight to it.
        /// </summary>
        ResponseMessage<IDpiPortDisplace>            GetModuleCorrection();
        /// <summary>
        /// When compatibleFamilies is true, the exchange list can also include modules from related
        /// families and not only exact matches.
        /// </summary>
        ResponseMessage<List<IDpiExchangeModule>>    GetModuleExchanges(int port, bool compatibleFamilies);
        ResponseMessage<IDpiPortDisplace>            GetModuleReplacement(int port, DpiPort replacement);
        ResponseMessage<List<byte>>                  GetRequiredPorts();
        ResponseMessage<List<IDpiExchangeModule>>    GetFamilyExchanges(int port);
        ResponseMessage<SortedList<int, string>>     GetPortTextsToDisplay();
        ResultInfo                                   SetRating(int port, IDpiRatingInfo rating);
        /// <summary>
        /// Works out the peripheral changes that follow from changing the primary module to the
        /// selected rating; bAddRequiredPeripherals asks for required ports to be added to the
        /// result as well.
        /// </summary>
        ResponseMessage<IDpiPortDisplace>            GetCorrectedPeripheralsForPrimaryChange(IDpiPortDisplace toChange, IDpiRatingInfo selectedRating, bool bAddRequiredPeripherals);
        /// <summary>
        /// Replaces modules on the listed ports so they match the modules of nodeToMatch.
        /// </summary>
        ResultInfo                                   DoMultipleModuleReplacements(IDpiNode nodeToMatch, IList<byte> portsToCheck);
        /// <summary>
        /// The result is keyed by port number, and only ports from portsToCheck that can take over
        /// data from nodeToCompare are expected in it.
        /// </summary>
        ResponseMessage<SortedList<byte, IDpiCanTransferDevice>>  GetValidTransferPorts(IDpiNode nodeToCompare, IList<byte> portsToCheck);
        /// <summary>
        /// Force a module replacement, even if the requested replacement is from an incompatible family.
        /// </summary>
        /// <param name="port">The desired port to apply the change to</param>
        /// <param name="replacement">The desired module catalog</param>
        ResponseMessage<IDpiPortDisplace>            ForceModuleReplacement(int port, DpiPort replacement);
    }

    /// <summary> Obtain informations about the actual rating of a dpi Module</summary>
    public interface IDpiRatingInfo
    {
        /// <summary> Get the current rating as a string </summary>
        string RatingString { get; }
        string DutyString { get; }
        string SpecialOptionString { get; }
        string RatingText { get; }
        string CatalogText { get; }
        /// <summary>
        /// The rating as a numeric code, with RatingOptions as a separate byte of option flags; the
        /// string properties above give the display forms.
        /// </summary>
        uint RatingCode { get; }
        byte RatingOptions { get; }
    }

}
