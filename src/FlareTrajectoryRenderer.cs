/*
 * Draws the aiming line for a flare throw and moves a target marker along it. The line starts at
 * the start position and ends at a point that sweeps back and forth in front of it. Start hides
 * the object, so FixedUpdate only runs after some other code shows it again. SetStartPosition
 * resets the sweep, UpdateRotation turns it, and GetEndPosition returns the point currently aimed
 * at.
 */
using UnityEngine;

public class FlareTrajectoryRenderer : MonoBehaviour {
    public GameObject targetMarker;
    
    private Color colorStart = new Color(1.0f, 1.0f, 1.0f, 0.25f);
    private Color colorEnd = Color.white;
	private LineRenderer lineRenderer;
	private bool drawing;
	private Vector3 startPosition;
	private Vector3 endPosition;
	private float length = 3;
	private float heightY = 0.1f;
	private Quaternion rotation;
	private int minDistance;
	private int maxDistance = 15;
	private float currentDistance;
	private float increment = 0.1f;
	// Start is called before the first frame update
	void Start () {
		lineRenderer =GetComponent<LineRenderer>();
		lineRenderer.useWorldSpace = true;
		lineRenderer.material = new Material(Shader.Find("Particles/Additive"));
		lineRenderer.SetColors(colorStart, colorEnd);
		gameObject.SetActive(false);
	}
	
	void FixedUpdate () {
		// With minDistance 0 and maxDistance 15, currentDistance climbs by 0.1 each fixed step.
		// Once it passes 15, after about 151 steps, the step becomes -0.1, and it falls until it
		// drops below 0.
		if(currentDistance<minDistance){
			increment = 0.1f;
		}else if(currentDistance>maxDistance){
			increment = -0.1f;
		}
		currentDistance+=increment;
		SetDistance(currentDistance);
	}

	private Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles) {
		Vector3 dir = point - pivot; // get point direction relative to pivot
		// Quaternion.Euler of rotation.eulerAngles gives back the same orientation, so the offset
		// is turned by the stored rotation.
		dir = Quaternion.Euler(angles) * dir; // rotate it
		point = dir + pivot; // calculate rotated point
		return point;
	}

    public void SetStartPosition(Vector3 position, Quaternion rotation){
		SetHeight(position);
		this.rotation = rotation;
		// SetHeight runs first because it needs the original y, which this line then replaces.
		position.y = heightY;
		startPosition = position;
        currentDistance = 0;
        increment = 0.1f;
        lineRenderer.SetPosition(0,startPosition);
        lineRenderer.SetPosition(1,startPosition);
    }
	public void UpdateStartPosition(Vector3 position){
		position.y = heightY;
		startPosition = position;
		lineRenderer.SetPosition(0, startPosition);
	}
    private void SetHeight(Vector3 position){
		switch(FlareRotate.CurrentGravity){
		// With gravity down the line sits 0.2 below the given height, with gravity up 0.2 above,
		// and for other directions at that height.
		case (int)MazeGravity.Down:
			heightY = position.y - 0.2f;
			break;

		case (int)MazeGravity.Up:
			heightY = position.y + 0.2f;
			break;

		default:
			heightY = position.y;
			break;
		}
		
	}
    private void SetDistance(float distance){
        // The end point is length 3 plus the distance ahead on +z, then turned around the start.
        // At distance 0 it lies 3 units ahead in the aimed direction.
        endPosition = new Vector3(startPosition.x,heightY,startPosition.z + distance + length);
		endPosition = RotatePointAroundPivot(endPosition, startPosition, rotation.eulerAngles);
		targetMarker.transform.position = endPosition;
        lineRenderer.SetPosition(1,endPosition);
    }

	public void UpdateRotation(Quaternion rotation){
		this.rotation = rotation;
	}

	public Vector3 GetEndPosition(){
		return endPosition;
	}
}
