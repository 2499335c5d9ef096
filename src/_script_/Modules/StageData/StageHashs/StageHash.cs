/*
 * A stage value store keyed by the stage bool, int and string ids; its EditorSetup seeds nothing,
 * so Reset leaves it empty.
 */
using UnityEngine;
using NORROVIO.Manager.Data;

using NORROVIO.Global;
using HashConst;

/// <summary>
/// ゲーム中に利用するデータのハッシュ
/// </summary>
public class StageHash : HashBase<StageBoolConst.ID, StageIntConst.ID, StageStringConst.ID>
{
	public override void EditorSetup()
	{
	}
}
