namespace Common.Models
{
    /// <summary>
    /// What a registration or a selection is placed on: a point of a drawing, a room, a zone, an
    /// element of the 3D model, a map position, a file ... The upper-case values are the task
    /// location codes the server uses (POINT_2D, POINT_2D3D, FILE, MAP; UNKNOWN for none). A map
    /// is one kind under several names: Map, MapView and MapType are MAP. A point on a floor's
    /// drawing (FloorMap: a 2D registration, the site walk's start and end) is NonWall and is
    /// POINT_2D, so it is posted as a 2D location and read back as one.
    /// </summary>
    public enum LocationType
    {
        Unselected,
        None,
        UNKNOWN,
        Point,
        POINT_2D,
        FloorMap = POINT_2D,
        NonWall = FloorMap,
        POINT_2D3D,
        FILE,
        MAP,
        Map = MAP,
        MapView = MAP,
        MapType = MAP,
        Drawing,
        FormDrawing,
        DwgTask,
        Room,
        Space,
        Zone,
        ZoneProperty,
        Building,
        Floor,
        Wall,
        Item,
        ControlPlanItem,
        Location3D,
        View3D,
        ThreeD,
        Cube3D,
        Element3D,
        ElementGroup3D,
        Bim,
        BimSingle,
        FullBim,
        ModelLocation,
        AR,
        IPadAREType,
        Acc,
        Unreal,
        LatLon,
        WorldCoordinates,
        CoordinateSystem,
        Infrastructure,
        _2D,
        _3D
    }
}
