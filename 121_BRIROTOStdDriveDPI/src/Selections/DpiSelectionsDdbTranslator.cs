/*
 * Answers selection-object queries from DDB data rather than from the device. Each method parses
 * the DDB port and passes a parse failure on as its own response. Only the access-level instance
 * is served: the choice count is the number of access levels, and choice index i is the i-th
 * access level, with its value as the text and its key as the choice value. Any other instance
 * gets an error result whose header and detail both name the instance. The international methods
 * return the same data as the plain ones.
 */
using System;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Selections
{
    class DpiSelectionsDdbTranslator : DdbTranslator, IDpiSelectionsTranslator
    {
        public BRIROTO.BasicObjects.ResponseMessage<ushort> ReadNumberOfChoices(byte portNumber, bool virtualPort, uint instance)
        {
            bool stdd;
            // The DDB port is always parsed as port 0 and non-virtual, whatever portNumber and
            // virtualPort hold, and the out flag is not used.
            ResponseMessage<IDdbPortInfo> port = this.ParseDdbPort(0, false, out stdd);
            if (!port.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<ushort>(port);
            }

            ResponseMessage<ushort> ret;

            // Here the count is given only when portNumber is 0, while the international count
            // below checks the instance alone.
            if (portNumber == 0 && instance == DdbSelectionInstances.AccessLevelSelectionInstance)
            {
                // Example: three access levels give a count of 3, stamped with the current UTC
                // time.
                ret = new ResponseMessage<ushort>((ushort)port.ResponseData.SchemaLevelData.AccessLevels.Count(), DateTime.UtcNow);
                ret.ResultInfo = ResultInfo.GetSuccessResult();
                return ret;
            }
            
            ret = new ResponseMessage<ushort>();
            ret.ResultInfo = new ResultInfo(new ResultInfoErrorText(string.Format(Resources.InstanceNotSupported, instance), string.Format(Resources.SelectionObjectInstanceX0NotSupportedByDDB, instance)));
            return ret;
        }

        public BRIROTO.BasicObjects.ResponseMessage<SelectionChoice> ReadChoice(byte portNumber, bool virtualPort, uint instance, byte index)
        {
            bool stdd;
            ResponseMessage<IDdbPortInfo> port = this.ParseDdbPort(0, false, out stdd);
            if (!port.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<SelectionChoice>(port);
            }
            
            ResponseMessage<SelectionChoice> ret;

            // Unlike the count, this checks only the instance, not the port number.
            if (instance == DdbSelectionInstances.AccessLevelSelectionInstance)
            {
                // Index and count must come from the same access-level data. Because index is a
                // byte it is never negative, but an index at or past the count makes ElementAt
                // throw ArgumentOutOfRangeException.
                ret = new ResponseMessage<SelectionChoice>(
                    new SelectionChoice
                    {
                        ChoiceText = port.ResponseData.SchemaLevelData.AccessLevels.ElementAt(index).Value,
                        ChoiceValue = (ushort)port.ResponseData.SchemaLevelData.AccessLevels.ElementAt(index).Key
                    }, DateTime.UtcNow);
                ret.ResultInfo = ResultInfo.GetSuccessResult();
                return ret;
            }

            ret = new ResponseMessage<SelectionChoice>();
            ret.ResultInfo = new ResultInfo(new ResultInfoErrorText(string.Format(Resources.InstanceNotSupported, instance), string.Format(Resources.SelectionObjectInstanceX0NotSupportedByDDB, instance)));
            return ret;
        }

        public BRIROTO.BasicObjects.ResponseMessage<ushort> ReadInternationalNumberOfChoices(byte portNumber, bool virtualPort, uint instance)
        {
            bool stdd;
            ResponseMessage<IDdbPortInfo> port = this.ParseDdbPort(0, false, out stdd);
            if (!port.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<ushort>(port);
            }

            ResponseMessage<ushort> ret;

            // Counts the same access levels as ReadNumberOfChoices, but for any port number.
            if (instance == DdbSelectionInstances.AccessLevelSelectionInstance)
            {
                ret = new ResponseMessage<ushort>((ushort)port.ResponseData.SchemaLevelData.AccessLevels.Count(), DateTime.UtcNow);
                ret.ResultInfo = ResultInfo.GetSuccessResult();
                return ret;
            }

            ret = new ResponseMessage<ushort>();
            ret.ResultInfo = new ResultInfo(new ResultInfoErrorText(string.Format(Resources.InstanceNotSupported, instance), string.Format(Resources.SelectionObjectInstanceX0NotSupportedByDDB, instance)));
            return ret;
        }

        public BRIROTO.BasicObjects.ResponseMessage<SelectionChoice> ReadInternationalChoice(byte portNumber, bool virtualPort, uint instance, byte index)
        {
            bool stdd;
            ResponseMessage<IDdbPortInfo> port = this.ParseDdbPort(0, false, out stdd);
            if (!port.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<SelectionChoice>(port);
            }
            
            ResponseMessage<SelectionChoice> ret;

            if (instance == DdbSelectionInstances.AccessLevelSelectionInstance)
            {
                // Same lookup as ReadChoice, with the same out-of-range behaviour for index.
                ret = new ResponseMessage<SelectionChoice>(
                    new SelectionChoice
                    {
                        ChoiceText = port.ResponseData.SchemaLevelData.AccessLevels.ElementAt(index).Value,
                        ChoiceValue = (ushort)port.ResponseData.SchemaLevelData.AccessLevels.ElementAt(index).Key
                    }, DateTime.UtcNow);
                ret.ResultInfo = ResultInfo.GetSuccessResult();
                return ret;
            }

            ret = new ResponseMessage<SelectionChoice>();
            ret.ResultInfo = new ResultInfo(new ResultInfoErrorText(string.Format(Resources.InstanceNotSupported, instance), string.Format(Resources.SelectionObjectInstanceX0NotSupportedByDDB, instance)));
            return ret;
        }
        
        /// <summary>
        /// Returns a freshly constructed translator, and nothing from this instance is passed to
        /// it.
        /// </summary>
        protected override DataModel.Translator CloneWithoutData()
        {
            return new DpiSelectionsDdbTranslator();
        }
    }
}
