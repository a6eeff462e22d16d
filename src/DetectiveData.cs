using UnityEngine;

public class DetectiveData : MonoBehaviour
{
    public static DetectiveData me;

    public GameObject[] goalObjects;

    // handle on how much the handle (thing you press in middle of marks) is scaled
    public float handleScale = 0.14f;

    // maximum distance when an object can be considered to be pressed
    public float markFindDistance = 1.0f;

    //start active
    public bool isStepsActive;

    // start reset
    public bool isStepsReset;

    // give each trail different look
    public bool useSeparateTrails;

    public bool useStepOrder;
    public int randomMaxTrail;
    private int randomTrail;

    // materials of the different amount of marks
    // these index match with markAmount
    public Material[] markMaterial = new Material[10];

    // amount of marks in each trail
    // their indexes must match with markMaterial!
    // Mark id is 50 * (trail_index) + (order_number)
    public int[] markAmount = new int[10];

    // total amount of marks created (=complete trail lenghts)
    // these do not correspond with their object id!
    [HideInInspector] public GameObject[] markObject = new GameObject[500];
    [HideInInspector] public Vector3[] markPosition = new Vector3[500];
    [HideInInspector] public Vector3[] markNormal = new Vector3[500];
    [HideInInspector] public Vector3[] markDirection = new Vector3[500];

    private int currentTrail = -1;
    private int lastSeenChild = -1;
    // ray pointing point
    [HideInInspector] public Vector3 rayPoint;
    private float markFindDistanceCloseEnough = 0.3f;

    [HideInInspector] public int goalFound = -1;
    [HideInInspector] public int lastFoundGoal = -1;
    [HideInInspector] public bool givingInput;

    // marks found
    private float markDistance = 1000;
    [HideInInspector] public int[] markFound = new int[10];

    [HideInInspector] public bool[] goalsFound;

    // marks parent
    private GameObject markParent;
    private GameObject markHappy;

    private void MarksInit()
    {
        goalFound = -1;

        //  select random trail
        randomTrail = Random.Range(0, randomMaxTrail);

        goalsFound = new bool[goalObjects.Length];
        // Every goal object starts hidden and is shown only through SetGoalFinished.
        foreach (GameObject go in goalObjects)
        {
            go.SetActive(false);
        }

        // create marks
        for (int j = 0; j < markAmount[randomTrail]; j++)
        {
            // Mark slots are grouped 50 per trail, so trail 2 mark 3 goes to slot 103; a trail
            // longer than 50 marks would spill into the next trail's slots, and trail 9 and beyond
            // runs past the 500-slot arrays.
            int markNumber = 50 * randomTrail + j;

            GameObject mark;
            mark = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            mark.name = "__mark" + markNumber;
            markObject[markNumber] = mark;

            mark.transform.parent = markParent.transform;
            mark.transform.position = markPosition[markNumber];

            // skoch through wall
            mark.transform.position += markNormal[markNumber] * 0.025f;

            // scale
            float scl;
            scl = 0.43f;
            mark.transform.localScale = new Vector3(scl, scl, scl);

            mark.transform.rotation = Quaternion.LookRotation(-markNormal[markNumber], markDirection[markNumber]);

            // disable collider
            mark.GetComponent<Collider>().enabled = false;

            // set color
            Renderer rend = mark.GetComponent<Renderer>();
            rend.material = markMaterial[randomTrail];

            mark.AddComponent<DetecticeChild>();
            DetecticeChild sc = mark.GetComponent<DetecticeChild>();

            sc.cs = me;
            sc.element = markNumber;
            sc.trail = randomTrail;
            sc.rend = rend;
            sc.Init();

            // set invisible
            sc.rend.material.SetFloat("_Alpha", 1.0f);
            sc.rend.receiveShadows = false;
            sc.rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            // show step start
            sc.isSeen = false;

            // start
            if (j == 0)
            {
                // Only the first mark of the trail starts as seen, so input can begin only at the
                // start of the trail.
                sc.rend.material.SetFloat("_Alpha", 0.0f);
                sc.isSeen = true;
            }

            // final
            if (j == (markAmount[randomTrail] - 1))
            {
                sc.isFinal = true;
            }
        }
    }

    private void SearchStart()
    {
    }

    private void SearchEnd()
    {
    }

    private void Awake()
    {
        // A very high value effectively removes Unity's frame-rate cap.
        Application.targetFrameRate = 100000;
        // Single instance reached through the static field; a second DetectiveData would replace
        // the first.
        me = this;
    }

    // Use this for initialization
    private void Start()
    {
        // create new parent
        markParent = new GameObject();
        markParent.name = "__marks";

        // With the default markFindDistance of 1.0 this is 0.5, the distance within which a mark
        // counts as reached.
        markFindDistanceCloseEnough = markFindDistance * 0.5f;

        MarksInit();
    }

    // kick off whole search
    public void SearchGoal()
    {
    }

    public void SearchGoalReset()
    {
    }

    public int LastSeenChild
    {
        get { return lastSeenChild; }
        set { lastSeenChild = value; }
    }

    public int TrailIndex
    {
        get { return currentTrail; }
        set { currentTrail = value; }
    }

    public void SetGoalFinished(int i)
    {
        lastFoundGoal = i;
        goalObjects[lastFoundGoal].SetActive(true);
        goalsFound[lastFoundGoal] = true;

        // goalFound is set only when the finished goal matches the trail picked at start; any
        // other goal is just marked as found.
        if(lastFoundGoal == randomTrail)
        {
            goalFound = lastFoundGoal;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if(givingInput)
        {
            // Only seen marks nearer than markFindDistance are candidates, and the nearest of them
            // wins.
            float closestDistance = 1000;
            DetecticeChild closest = null;
            DetecticeChild child = null;
            for (int i = 0; i < markObject.Length; i++)
            {
                if (markObject[i] != null)
                {
                    // Distance is measured to the stored position, not to the sphere, which sits
                    // pushed 0.025 along the normal.
                    markDistance = Vector3.Distance(markPosition[i], rayPoint);
                    child = markObject[i].GetComponent<DetecticeChild>();

                    if (closestDistance > markDistance && markFindDistance > markDistance && child.isSeen)
                    {
                        closestDistance = markDistance;
                        closest = child;
                    }
                }
            }

            if (closest != null)
            {
                if (closestDistance < markFindDistance)
                {
                    currentTrail = closest.trail;

                    // Within the full distance only the trail is picked; the child index moves
                    // only within the closer half-distance.
                    if (closestDistance <= markFindDistanceCloseEnough)
                    {
                        lastSeenChild = closest.element;
                    }
                }
            }
            else
            {
                // With no candidate, the trail is cleared but lastSeenChild keeps its last value.
                currentTrail = -1;
            }
        }
    }
}
