namespace UnityGame.App.Game.Define
{
    /// <summary>
    /// Status of a run, carried by the stage's status stream. Init comes first, so a fresh
    /// stream starts at Init.
    /// </summary>
    public enum GameStatus
    {
        /// <summary>
        /// A run is being laid out and waits on the title menu.
        /// </summary>
        Init,
        /// <summary>
        /// Menus outside a run.
        /// </summary>
        Lobby,
        /// <summary>
        /// The car drives.
        /// </summary>
        Game,
        /// <summary>
        /// The car hit a wall.
        /// </summary>
        Gameover,
        /// <summary>
        /// The car is put back on the road after a video, before play resumes.
        /// </summary>
        Continue,
        /// <summary>
        /// Everything of the run is cleared; the stage moves on to Init a frame later.
        /// </summary>
        Reset,
    }

    /// <summary>
    /// Which list of a level a stage section comes from.
    /// </summary>
    public enum Phase
    {
        Front,
        Second,
    }

    /// <summary>
    /// Kind of road piece. The order must match the stage's pooler table, which is indexed by
    /// this value.
    /// </summary>
    public enum RoadType
    {
        Straight,
        CurveL,
        CurveS,
        CurvePoint,
        Levelup,
    }

    /// <summary>
    /// Variant of a road piece.
    /// </summary>
    public enum RoadSubType
    {
        /// <summary>
        /// Plain piece; a curve turns left.
        /// </summary>
        None,
        /// <summary>
        /// Mirrored curve: it turns right.
        /// </summary>
        Flip,
        /// <summary>
        /// Level-up road between two levels of the same width.
        /// </summary>
        Levelup,
        /// <summary>
        /// Level-up road between levels of different widths; it is longer by the width change.
        /// </summary>
        LevelupSwitch,
    }

    /// <summary>
    /// Road width of a level.
    /// </summary>
    public enum RoadWidth
    {
        Normal,
        Narrow,
    }
}
