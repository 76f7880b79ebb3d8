// Stand-in for SRDebugger's options object. Games add their options in their own part of this
// partial class, so this file is compiled into the game's assembly beside that part.
public partial class SROptions
{
    public static SROptions Current { get; } = new SROptions();
}
