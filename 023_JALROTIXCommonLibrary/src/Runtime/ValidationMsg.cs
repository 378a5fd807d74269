using System;

namespace JALROTIX.CommonLibrary.Runtime
{
    /// <summary>
    /// A validation message identified by its number, type, level and location, with argument text.
    /// </summary>
    public class ValidationMsg 
    {
        public int MsgId { get; set; }
        public Int32 MsgType { get; set; }
        public Int32 MsgLevel {get; set;}
        public string  LocationID { get; set; }
        public string Args { get; set; }

        //default construct
        public ValidationMsg()
        {
            // MsgId is a position within the location, so the same id may repeat across locations.
            MsgId = 0;//position number of error message in the particular MsgLocation
            MsgType = 1;//default none type
            MsgLevel = 1;//default none Level
            LocationID = String.Empty;//default no location
            Args = String.Empty;//default Message

        }
        //parameter construct
        public ValidationMsg(int id, int type, int level, string  locationID, string   args)
        {
            MsgId = id;
            MsgType = type;
            MsgLevel = level;
            LocationID = locationID;
            Args = args;

        }

    }
    /// <summary>
    /// Marked serializable, unlike ValidationMsg, so its public parameterless constructor must stay
    /// for serializers that need one.
    /// </summary>
    [Serializable]
    public class Device
    {
        // Constructors
        public Device() 
        {
            this.Id = 0;
            this.DeviceType = String.Empty;
        }

        public Device(int id, String deviceType)
        {
            this.Id = id;
            this.DeviceType = deviceType;
        }


        // Properties
        public int Id { get; set; }

        public String DeviceType { get; set; }
    }
}
