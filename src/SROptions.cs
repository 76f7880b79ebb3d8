/// <summary>
/// The game's own debug options on the SRDebugger options object.
/// </summary>
public partial class SROptions
{
    /// <summary>
    /// Above 0, the first floor of a new game is numbered from here.
    /// </summary>
    public int DebugStartingLevel { get; set; }
}
