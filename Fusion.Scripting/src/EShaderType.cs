namespace Fusion.Scripting {
    /// <summary>
    /// What a catalogue shader is drawn on.
    /// </summary>
    public enum EShaderType {
        ESTPiecePart
    }
}
