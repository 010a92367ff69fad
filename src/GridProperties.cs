using UnityEngine;

/// <summary>
/// One hex cell of HexMap: its sprite, its (i,j) index in map, the player that owns it (-1 for
/// none), whether it is base or trail, and the owner and base flag it had before a trail took it.
/// </summary>
public class GridProperties
{
	public SpriteRenderer sprite;
	public Point point;
	public int playerId;
	public bool isInBase;
	public int previousPlayerId;
	public bool previousUserBase;
}
