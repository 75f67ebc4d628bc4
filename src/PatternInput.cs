/*
 * Builds a size-by-size grid of box colliders between two corner objects and marks cells while the
 * left mouse button drags over them. On each held frame it hits the cell under the cursor and
 * casts along the segment from the previous point. Because of that segment cast, fast strokes also
 * mark the cells between sampled frames. GetMarksArray copies the boxes' flags into one reused
 * array for Pattern, and ClearBoxes unmarks them all.
 */
using UnityEngine;
using System;


public class PatternInput : MonoBehaviour
{
    public GameObject boxColliderPrefab;
    public GameObject upLeftCorner;
    public GameObject downRightCorner;
    public int size = 25;
    private GameObject pattern;
    private bool[][] markedArray;
    private GameObject[][] boxCollidersArray;
    private Vector2 lastColliderPosition, currentColliderPosition;
    private Vector2 upLeftPosition;
    private Vector2 downRightPosition;

    /// <summary>
    /// The size comes from the main camera's Pattern when present, and it must be set before the
    /// arrays are allocated and GenereateColliders fills them.
    /// </summary>
    void Start()
    {
        upLeftPosition = upLeftCorner.transform.position;
        downRightPosition = downRightCorner.transform.position;

        Pattern cameraPattern = Camera.main.GetComponent<Pattern>();
        if (cameraPattern != null)
        {
            size = cameraPattern.size;
        }
        CreateLocalColliderBoard();
        GenereateColliders();
        CreateLocalPatternBoard();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            // The start point is seeded on the press frame, so the first segment does not reach
            // back to the previous stroke's end.
            lastColliderPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
        if (Input.GetKey(KeyCode.Mouse0))
        {
                ProcessMouseClick();
        }
    }

    public void ClearBoxes()
    {
        for (int i = 0; i < boxCollidersArray.Length; i++)
        {
            for (int j = 0; j < boxCollidersArray[i].Length; j++)
            {
                boxCollidersArray[i][j].GetComponent<BoxColliderDetect>().SetMarked(false);
            }
        }
    }

    private void ProcessMouseClick()
    {
        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
        if (hit.collider != null)
        {
            // Objects tagged Range are hit but are not cells, so the raw cursor point becomes the
            // segment end instead.
            if (hit.collider.gameObject.tag != "Range")
            {
                currentColliderPosition = hit.collider.gameObject.transform.position;
                hit.collider.GetComponent<BoxColliderDetect>().SetMarked(true);
            }
            else
            {
                currentColliderPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            }

            Vector2 direction = new Vector2(currentColliderPosition.x - lastColliderPosition.x, currentColliderPosition.y - lastColliderPosition.y);

            RaycastHit2D[] challengedColliders;
            // The cast runs from the last point over exactly the segment length, catching every
            // cell crossed since the last frame.
            challengedColliders = Physics2D.RaycastAll(lastColliderPosition, direction, Vector2.Distance(currentColliderPosition, lastColliderPosition));
            foreach (RaycastHit2D challengedCollider in challengedColliders)
            {
                if (challengedCollider.collider.gameObject.tag != "Range")
                {
                    challengedCollider.collider.GetComponent<BoxColliderDetect>().SetMarked(true);
                }
            }
            lastColliderPosition = currentColliderPosition;
        }
        else
        {
            // When the cursor is off every collider, the start point still follows it, so the next
            // segment begins here.
            lastColliderPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
    }

    /// <summary>
    /// Cells are square and sized from the horizontal span alone. Corners at x=-5 and x=5 with size
    /// 25 give a width of 0.4, with the first centre at x=-4.8 and 0.2 below the top. Row i runs
    /// downward, column j runs rightward, and each box records (i, j).
    /// </summary>
    private void GenereateColliders()
    {
        Vector3 firstPoint = new Vector3(0, 0, 0);
        float cellWidth = (downRightPosition.x - upLeftPosition.x) / size;
        firstPoint.x = upLeftPosition.x + cellWidth / 2;
        firstPoint.y = upLeftPosition.y - cellWidth / 2;

        for(int i = 0; i < size; i++)
        {
            for( int j = 0; j < size; j++)
            {
                GameObject boxCollider = Instantiate(boxColliderPrefab, new Vector3(firstPoint.x+j*cellWidth, firstPoint.y-i*cellWidth, -1), Quaternion.identity) as GameObject;
                boxCollider.transform.localScale = new Vector3(cellWidth, cellWidth, 1);
                boxCollider.GetComponent<BoxColliderDetect>().x = i;
                boxCollider.GetComponent<BoxColliderDetect>().y = j;
                boxCollider.transform.parent = this.transform;
                boxCollidersArray[i][j] = boxCollider;
            }
        }
    }

    public void PrintMarks()
    {
        bool[][] marked = GetMarksArray();
        for (int i = 0; i < marked.Length; i++)
        {
            for (int j = 0; j < marked[i].Length; j++)
            {
                Debug.Log(marked[i][j]);
            }
        }
    }

    /// <summary>
    /// Returns the same array on every call, refilled from the boxes, so earlier callers see later
    /// changes.
    /// </summary>
    public bool[][] GetMarksArray()
    {
        for(int i=0; i < size; i++)
        {
            for(int j = 0; j < size; j++)
            {
                markedArray[i][j] = boxCollidersArray[i][j].GetComponent<BoxColliderDetect>().isMarked();
            }
        }
        return markedArray;
    }

    private void CreateLocalPatternBoard()
    {
        markedArray = new bool[size][];
        for (int i = 0; i < size; i++)
            markedArray[i] = new bool[size];
    }

    private void CreateLocalColliderBoard()
    {
        boxCollidersArray = new GameObject[size][];
        for (int i = 0; i < size; i++)
            boxCollidersArray[i] = new GameObject[size];
    }

}
