/*
 * Draws mouse strokes as ribbon meshes that shrink away. Per-finger tables, where the mouse is
 * finger 1, hold strokes as a spawned object plus parallel vertex and triangle lists at the same
 * index. A press starts a stroke, dragging inside the corner rectangle adds a vertex pair each
 * frame, and release clears the finger's active flag. Each frame Update first shrinks every ribbon
 * and drops collapsed pairs. It then destroys strokes with no triangles left, unless a stroke is
 * its active finger's last one.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwipeVisualizerScript : MonoBehaviour {
	/// <summary>
	/// This sets the length of every per-finger table, so finger ids must stay below 16.
	/// </summary>
	public const int MAX_CHANGED_TOUCHES = 16;

	public GameObject swipeVisualizer;
	
	public Material swipeMaterial;

	public GameObject upCorner;
	public GameObject downCorner;

	private List< GameObject > lines;

	private Vector2 upCornerPosition;

	private Vector2 downCornerPosition;

	private Vector2 mouse;

	private bool canDraw;

	/// <summary>
	/// Fingers with a stroke in progress; this keeps an active stroke's empty mesh alive.
	/// </summary>
	private List< int > currTouchesIds = new List<int>();

	private List< List<Vector3> >[] verticesTouches;
	private List< List<int> >[]     trianglesTouches;
	private List< GameObject>[]     swipeVisualizersTouches;
	private Vector2[] deltaPosition;

	/// <summary>
	/// Last screen position per finger, used to compute each frame's movement.
	/// </summary>
	private Vector2[] prevPosition;
		
	// Use this for initialization
	void Start () {
		upCornerPosition = upCorner.transform.position;
		downCornerPosition = downCorner.transform.position;

		deltaPosition = new Vector2[MAX_CHANGED_TOUCHES];
		prevPosition = new Vector2[MAX_CHANGED_TOUCHES];

		swipeVisualizersTouches = new List<GameObject>[MAX_CHANGED_TOUCHES];
		verticesTouches         = new List<List<Vector3>>[MAX_CHANGED_TOUCHES];
		trianglesTouches        = new List<List<int>>[MAX_CHANGED_TOUCHES];
		
		for(int i=0;i<swipeVisualizersTouches.Length;i++)
			swipeVisualizersTouches[i] = new List<GameObject>();
		for(int i=0;i<verticesTouches.Length;i++)
			verticesTouches[i] = new List<List<Vector3>>();
		for(int i=0;i<trianglesTouches.Length;i++)
			trianglesTouches[i] = new List<List<int>>();
	}
	
	// Update is called once per frame
	void Update () {
		for(int finger=0;finger<swipeVisualizersTouches.Length;finger++)
		{
			List<GameObject> currTouch = swipeVisualizersTouches[finger];
			List<int> disappearingIndexes = new List<int>();
			
			for(int stroke=0;stroke<currTouch.Count;stroke++)
			{
				GameObject    swipeVisualizer = currTouch[stroke];
				Mesh           mesh           = swipeVisualizer.GetComponent<MeshFilter>().mesh;
				List<Vector3> vertices        = verticesTouches[finger][stroke];
				List<int>     triangles       = trianglesTouches[finger][stroke];
				List<int> removeList = new List<int>();
				
				// Vertices come in pairs, one on each side of the stroke. The first of each pair
				// closes on the midpoint at 50 units per second and is queued for removal once
				// within one step. A 20-unit gap at 60 fps takes about 24 frames.
				for(int p=0;p<vertices.Count;p+=2)
				{
						Vector3 middle = (vertices[p] + vertices[p+1])/2;
						Vector3 dir = middle-vertices[p];
						if (dir.magnitude > Time.deltaTime*50)
							vertices[p] += dir.normalized*Time.deltaTime*50;
						else
						 	removeList.Add(p);
				}
					
				// Pairs are removed from the highest index down, so the earlier queued indices
				// stay valid. A pair at vertex index r takes the six triangle entries from r*3/2;
				// for example, r=4 removes entries 6 to 11.
				for(int i=removeList.Count-1;i>=0;i--)
				{
					int r = removeList[i];
					vertices.RemoveAt(r+1);
					vertices.RemoveAt(r);
					if (triangles.Count >= r+6)
					{
						triangles.RemoveAt(r*3/2+5);
						triangles.RemoveAt(r*3/2+4);
						triangles.RemoveAt(r*3/2+3);
						triangles.RemoveAt(r*3/2+2);
						triangles.RemoveAt(r*3/2+1);
						triangles.RemoveAt(r*3/2);
					}
				}
				// Each removed pair shifts every remaining index down by two; two removed pairs
				// lower each index by 4.
				for(int k=0;k<triangles.Count;k++)
					triangles[k] -= 2*(removeList.Count);
					  
					
				// Three or more indices form at least one triangle; fewer means the ribbon is
				// gone.
				if (triangles.Count > 2)
				{
					  mesh.Clear();
					  mesh.vertices = vertices.ToArray();
					  mesh.triangles = triangles.ToArray();
				}
				else
				{
					// An empty stroke is destroyed when a newer stroke follows it or its finger
					// has been released.
					if((stroke < currTouch.Count-1)||(!currTouchesIds.Contains(finger)))
					{
						disappearingIndexes.Add(stroke);
					}
				}
			}

			// Reverse order keeps the indices valid while the object, its mesh and both lists lose
			// the same entry.
			for(int i=disappearingIndexes.Count-1;i>=0;i--)
			{
				int index = disappearingIndexes[i];
				Destroy(currTouch[index].GetComponent<MeshFilter>().mesh);
				Destroy(currTouch[index]);
				currTouch.RemoveAt(index);

				verticesTouches[finger].RemoveAt(index);
				trianglesTouches[finger].RemoveAt(index);
			}

		}

		int fingerId = 1;
		mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);

		// The up corner is the top-left and the down corner the bottom-right, in world space.
		canDraw = (mouse.x <= downCornerPosition.x && mouse.x >= upCornerPosition.x && mouse.y >= downCornerPosition.y && mouse.y <= upCornerPosition.y);
		if (Input.GetKeyDown(KeyCode.Mouse0)) {
			// Set first, so the delta passed on press is zero.
			prevPosition[fingerId] = Input.mousePosition;
			OnTouchBeganGlobalHandler(fingerId, new Vector2(Input.mousePosition.x - prevPosition[fingerId].x, Input.mousePosition.y -prevPosition[fingerId].y));
		}
		if (Input.GetKey(KeyCode.Mouse0) && canDraw) {
			OnTouchMovedGlobalHandler(fingerId, Input.mousePosition, new Vector2(Input.mousePosition.x - prevPosition[fingerId].x, Input.mousePosition.y -prevPosition[fingerId].y));
		}
		
		if (Input.GetKeyUp(KeyCode.Mouse0)) {
			// Zeroed before the call, so the delta passed on release equals the cursor position.
			prevPosition[fingerId] = Vector2.zero;
			OnTouchEnded(fingerId, new Vector2(Input.mousePosition.x - prevPosition[fingerId].x, Input.mousePosition.y -prevPosition[fingerId].y));
		}
		// Stored every frame, so the next delta is one frame's screen movement.
		prevPosition[fingerId].x = Input.mousePosition.x;
		prevPosition[fingerId].y = Input.mousePosition.y;
	}

	
	protected void OnTouchMovedGlobalHandler(int fingerId, Vector2 touchPos, Vector2 deltaPosition)
	{

		List<GameObject> currTouchLines = swipeVisualizersTouches[fingerId];
		if(currTouchLines.Count>0)
		{
			GameObject      swipeVisualizer = currTouchLines[currTouchLines.Count-1];

			if (swipeVisualizer != null)
			{
				Mesh           mesh     = swipeVisualizer.GetComponent<MeshFilter>().mesh;
				List<Vector3>  vertices = verticesTouches[fingerId][currTouchLines.Count-1];
				List<int>     triangles = trianglesTouches[fingerId][currTouchLines.Count-1];
				
				
				// Movement of 0.01 or less adds no vertices, but the mesh is still rebuilt.
				if (deltaPosition.magnitude > 0.01F)
				{
					// The delta is turned a quarter turn clockwise: (1,0) gives (0,-1), placing
					// the vertices 20 units below and above the cursor.
					Vector2 normal = new Vector2(deltaPosition.normalized.y, -deltaPosition.normalized.x);
					vertices.Add(touchPos + normal*20);
					// Each vertex after the second closes a triangle with the two before it, so n
					// pairs give 2n-2 triangles.
					if (vertices.Count >= 3)
					{
						triangles.Add(vertices.Count-1);
						triangles.Add(vertices.Count-2);
						triangles.Add(vertices.Count-3);
					}
					
					vertices.Add(touchPos - normal*20);
					if (vertices.Count >= 3)
					{
						triangles.Add(vertices.Count-1);
						triangles.Add(vertices.Count-2);
						triangles.Add(vertices.Count-3);
					}
				}
						
				mesh.Clear();
				mesh.vertices = vertices.ToArray();
				mesh.triangles = triangles.ToArray();
			}
		}
	}

	protected void OnTouchBeganGlobalHandler(int fingerId, Vector2 touchPos)
	{
		// Fills the same index in all three per-finger lists, which Update relies on to match
		// meshes with their data.
		GameObject swipeVisualizer = Instantiate(this.swipeVisualizer);
		swipeVisualizer.GetComponent<MeshFilter>().mesh = new Mesh();

		swipeVisualizersTouches[fingerId].Add(swipeVisualizer);
		
		List<Vector3> vertices = new List<Vector3>();
		List<int>  triangles = new List<int>();
		
		verticesTouches[fingerId].Add(vertices);
		trianglesTouches[fingerId].Add(triangles);

		currTouchesIds.Add(fingerId);
	}

	protected void OnTouchEnded(int fingerId, Vector2 touchPos)
	{
		// Only the active flag is cleared; the stroke stays until it shrinks away.
		currTouchesIds.Remove(fingerId);
	}
}
