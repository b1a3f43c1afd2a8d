/*
 * An empty serializable base type that save classes such as MainSave derive from.
 */
using System;

[Serializable]
public abstract class SaveGame {

}
