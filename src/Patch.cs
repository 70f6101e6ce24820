/*
 * Exposes the patch property list and download status as read-only properties that read through to
 * the GameEnginePatch singleton on each access.
 */
using UnityEngine;

public class Patch : GameEngineSingleton<Patch> {
    public GameEnginePropertyList plist { get { return GameEngineSingleton<GameEnginePatch>.Instance.plist; } }
    public bool isDownloading { get { return GameEngineSingleton<GameEnginePatch>.Instance.isDownloading; } }
    public bool hasDownloaded { get { return GameEngineSingleton<GameEnginePatch>.Instance.hasDownloaded; } }
}
