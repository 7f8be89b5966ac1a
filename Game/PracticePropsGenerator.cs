using UnityEngine;
//the general gist of this plan is to check boximal overlaps based on the box colliders each prop prefab has.
//For each placement attempt we pick a random spot and rotation, rotate the test points around it and check for overlaps. If nothing is in the way,
//we instance the prop there and destroy the colliders on the copy. If we don't find a suitable location, we just leave it be and move onto the next. The amount
//of attempts is given by the PlacementAttemps field. We also have a limit on how many objects can be put in the area by the PropLimit field.

public class PracticePropsGenerator : MonoBehaviour {
	/// <summary>
	/// Rotates a point around a pivot by Euler angles in degrees.
	/// </summary>
	public Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles) {
		return Quaternion.Euler(angles) * (point - pivot) + pivot;
	}

	private void GenerateProps(){
		foreach(Transform transform in PillarTransforms){
			// Each pillar spot gets a prop half the time, facing one of 0, 90, 180 or 270 degrees.
			if(Random.value <= 0.5f){
				GameObject obj = GameObject.Instantiate(PillarPropPrefabs[Random.Range(0, PillarPropPrefabs.Length)]);
				obj.transform.position = transform.position;
				//randomly orient them to 90 deg angles
				obj.transform.eulerAngles = new Vector3(0.0f, Random.Range(0, 4) * 90.0f, 0.0f);
				obj.transform.parent = gameObject.transform;
			}
		}

		//put down random objects
		int PropCount = 0;
		int ForkliftCount = 0;
		for(int i = 0; i < PlacementAttemps; ++i){
			//grab prefab
			GameObject prefab = PropPrefabs[Random.Range(0, PropPrefabs.Length)];
			// No more than two forklifts are placed; extra picks just use up an attempt.
			if(prefab.name.Contains("Forklift") && ForkliftCount >= 2){
				continue;
			}
			BoxCollider[] colliders = prefab.GetComponents<BoxCollider>();
			// The spot is local to this transform and spans 48 by 30 around its origin.
			Vector3 nextSpot = new Vector3(Random.Range(-24.0f, 24.0f), 0.0f, Random.Range(-15.0f, 15.0f));//inner size is around 48 by 30 on the back arena
			//grab some rotation
			Quaternion rotation = Quaternion.Euler(new Vector3(0, Random.Range(-180.0f, 180.0f), 0));
			bool foundOverlap = false;
			foreach(BoxCollider collider in colliders){
				//check overlaps at the right spot for this collider
				Vector3 point = transform.TransformPoint(nextSpot + collider.center);
				point = RotatePointAroundPivot(point, transform.TransformPoint(nextSpot), rotation.eulerAngles);
				// Extents shrink to 95% so props that only touch still count as free.
				if(Physics.CheckBox(point, collider.extents * 0.95f, rotation)){
					foundOverlap = true;
					break;
				}
			}
			//no overlaps -> spawn it and set it up in the locality. Otherwise do nothing
			if(!foundOverlap){
				//instance it in the right place
				GameObject propObject = GameObject.Instantiate(prefab);
				propObject.transform.parent = transform;
				propObject.transform.rotation = rotation;
				propObject.transform.localPosition = nextSpot;
				//destroy colliders on the copy
				foreach(BoxCollider childCollider in propObject.GetComponents<BoxCollider>())
				{
					// Colliders are removed at once so later CheckBox calls see only the placed
					// props' other colliders and the scene.
					DestroyImmediate(childCollider);
				}
				++PropCount;
				if(propObject.name.Contains("Forklift")){
					++ForkliftCount;
				}
				// The loop stops at PropLimit props or after PlacementAttemps tries, whichever
				// comes first.
				if(PropCount >= PropLimit){
					break;
				}
			}
		}
	}

	void Start () {
		GenerateProps();
	}

	public GameObject[] PillarPropPrefabs;
	public Transform[] PillarTransforms;
	//OBJECTS TO SPAWN
	public GameObject[] PropPrefabs;
	//ATTEMPTS TO MAKE
	public int PlacementAttemps = 400;
	//THE MOST PROPS THE GENERATOR WILL MAKE
	public int PropLimit = 30;
}
