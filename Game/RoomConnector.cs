/*
 * Links two Room objects at a grid position, with a facing direction and a player-visited flag.
 */
using UnityEngine;

public class RoomConnector  {
	public Room Room1;
	public Room Room2;
	public int xPosition;
	public int zPosition;
	public Facing FacingDirection;
	public bool HasBeenVisitedByPlayer;
}
