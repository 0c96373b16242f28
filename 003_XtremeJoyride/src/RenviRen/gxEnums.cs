namespace RenviRen
{
    public enum gxGameModes
    {
        Classic,
        Menu,
        Race,
        Traffic,
        Cruise,
        Level
    }

    // Stored in the settings as an int: the saved default (1) is Tilt.
    public enum gxControlType
    {
        /// <summary>
        /// Touch is the enum's zero value, so an unassigned field reads as Touch, not the saved
        /// default Tilt.
        /// </summary>
        Touch = 0,
        Tilt = 1
    }

    public enum gxGameoverReason
    {
        Other,
        Destroyed,
        OutofGas,
        Flipped
    }

    // Fixture.xMiscInt tags: 1 = chassis, 2 = wheel body, 3 = terrain.
    public enum gxCollisionType
    {
        /// <summary>
        /// Set on the terrain body and on every terrain fixture.
        /// </summary>
        TERRAIN_MAIN = 3
    }

    public enum gxVehicleTypes
    {
        Truck,
        Hatchback,
        Buggy,
        Stinger,
        Sunflower,
        Rugged,
        Elegant,
        Cheetah,
        Bullet,
        Charger,
        Cruiser,
        Meadow,
        Micro,
        Minibus,
        Nano,
        Regal,
        Storm,
        Veteran,
        Lightning,

        // Earlier names of the Micro and the Lightning (gxMicro, gxLightning).
        Maximus = Micro,
        Rocket = Lightning,

        // Placeholder vehicles with no specs, wheels or chassis of their own.
        Spyder = Lightning + 1,
        Tornado
    }

    public enum gxLeaderboardsType
    {
        Distance_Single,
        Distance_Overall,
        Cash_Single,
        Cash_Overall,
        MostFlips,
        LongestJump,
        Cars
    }

    public enum gxLeaderboardsScope
    {
        Global
    }

    public enum gxLeaderboardsTimeScale
    {
        AllTime
    }

    public enum gxColorWidgetMode
    {
        Color,
        Mono
    }

    public enum gxMessageState
    {
        Idle,
        WaitingToLoadMessages,
        ReadyToLoadMessages,
        WaitingToRequestMessages,
        ReadyToRequestMessages,
        WaitingForMessageResponse,
        ReadyToShowNextMessage
    }

    public enum gxPauseAnimDirection
    {
        Entering,
        Exiting
    }
}
