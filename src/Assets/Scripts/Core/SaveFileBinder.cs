using System;
using System.Runtime.Serialization;

/// <summary>
/// Lets a save file being read name only the given types, as HighScoreManager's binder does for the high scores.
/// </summary>
public sealed class SaveFileBinder : SerializationBinder {
    readonly string fileKind;
    readonly string[] allowedTypes;

    public SaveFileBinder(string fileKind, params string[] allowedTypes) {
        this.fileKind = fileKind;
        this.allowedTypes = allowedTypes;
    }

    public override Type BindToType(string assemblyName, string typeName) {
        string baseName = typeName.Split('[')[0];
        if (Array.IndexOf(allowedTypes, baseName) < 0)
            throw new SerializationException("Unexpected type in " + fileKind + " file: " + typeName);
        return Type.GetType(typeName + ", " + assemblyName);
    }
}
