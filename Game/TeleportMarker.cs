/*
 * Sends the player to TargetRoom when the Pressable on this object is pressed. The destination is
 * the room connector nearest the player, counting only connectors whose two rooms have both been
 * visited. If no connector qualifies, or the target is the spawn room, the destination is the
 * room's centre. A collider on the TeleportDestination layer near the chosen point overrides it.
 * After the move, a teleport effect is spawned at the player and the save file's teleport count
 * goes up by one.
 */
using UnityEngine;

public class TeleportMarker : MonoBehaviour
{
    public GameObject TeleportEffect;
    public Room TargetRoom;
    private Pressable TeleportButton;

    // Use this for initialization
    void Start () {
        TeleportButton = this.gameObject.GetComponent<Pressable>();
        TeleportButton.OnPress += Teleport;
    }

    void Teleport()
    {        
        if (GlobalGameInfo.Instance.Map == null || TargetRoom == null)
            return;
        // The exact type must be MapGenerator, so any other map type, even one derived from it,
        // disables the teleport.
        if (GlobalGameInfo.Instance.Map.GetType() != typeof(MapGenerator))
            return;
        MapGenerator map = (MapGenerator)GlobalGameInfo.Instance.Map;
        float GridCellSize = map.MAG.TileSize;

        // Gives the centre of the room's footprint in world units. For example, with a tile size
        // of 4, xPosition 2 and xDimention 3, x = 2*4 + (3-1)*4*0.5 = 12. That is the centre of
        // tiles 2, 3 and 4, which lie at 8, 12 and 16.
        Vector3 RoomBasePosition = new Vector3(TargetRoom.xPosition * GridCellSize + (TargetRoom.xDimention - 1) * GridCellSize * 0.5f, GlobalGameInfo.Instance.Map.transform.position.y, TargetRoom.zPosition * GridCellSize + (TargetRoom.zDimention - 1) * GridCellSize * 0.5f);

        // This starts as the elevator location scaled to world units. It is passed as the second
        // argument to SetPlayerPosition and is changed to the room centre once any connector
        // qualifies.
        Vector3 DoorBaseRotation = new Vector3(map.InternalMapInfo.ElevatorLocation.x * GridCellSize, map.transform.position.y, map.InternalMapInfo.ElevatorLocation.z * GridCellSize);
        Vector3 ClosestConnectionPoint = RoomBasePosition;
        float Minimum = Mathf.Infinity;
        Vector3 PlayerPosition = GlobalGameInfo.Instance.PlayerControllerInstance.transform.position;

        foreach (RoomConnector con in TargetRoom.RoomConnectors)
        {
            // The spawn room check does not depend on the connector. For the spawn room, no
            // connector ever qualifies, and the room centre is used.
            if (con.Room1.HasBeenVisitedByPlayer && con.Room2.HasBeenVisitedByPlayer && TargetRoom != map.InternalMapInfo.SpawnRoom)
            {
                Vector3 conPos = new Vector3(con.xPosition * GridCellSize, GlobalGameInfo.Instance.Map.transform.position.y, con.zPosition * GridCellSize);
                // Squared distance ranks connectors the same way as true distance, without needing
                // a square root.
                float sqrD = Vector3.SqrMagnitude(conPos - PlayerPosition);
                if (sqrD < Minimum)
                {
                    Minimum = sqrD;
                    DoorBaseRotation = RoomBasePosition;
                    ClosestConnectionPoint = conPos;
                }
            }
        }

        // The search radius is three quarters of a tile. If several destination markers fall
        // within it, the first collider returned wins.
        Collider[] hitColliders = Physics.OverlapSphere(ClosestConnectionPoint, map.MAG.TileSize * 0.75f, 1 << LayerMask.NameToLayer("TeleportDestination"));
        if (hitColliders.Length > 0)
        {
            ClosestConnectionPoint = hitColliders[0].transform.position;
        }

        GlobalGameInfo.Instance.GameControllerInstance.SetPlayerPosition(ClosestConnectionPoint, DoorBaseRotation);
        // The effect is placed from the player's position read after SetPlayerPosition.
        GameObject TeleportEffectGO = Instantiate(TeleportEffect);
        TeleportEffectGO.transform.position = GlobalGameInfo.Instance.PlayerControllerInstance.transform.position;
        GlobalGameInfo.Instance.GameControllerInstance.GameSaveFile.AddToTeleportCount();
    }
}
