/*
 * Lets the player lay a trail of cubes by dragging over the ground in edit mode, pushes the first
 * cube along its facing when running, and saves or loads designs and levels as flat float arrays.
 * Update reads touches and calls design_Edit, which raycasts to the ground and either places the
 * first cube or has newCube add one a fixed step from the nearest cube, turned at most 30 degrees.
 * Each placed cube links back through prevCube, and cubeFirst and cubeLast hold the two ends of
 * that chain, shared by undo, save and run. Saved rows are 11 floats: row 0 holds the camera, and
 * later rows hold a type code in column 0 followed by a transform and colour.
 */
using UnityEngine;
using System;

public class script_cubes : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it is only valid from Awake onward and points at the last instance that
    /// woke.
    /// </summary>
    public static script_cubes me;
    public GameObject panelCenter;
    public GameObject lineBorder;
    public Transform prefab_Cube;
    public Transform prefab_Cube_Ground;
    public Transform prefab_Cube_Start;
    public Transform prefab_Cube_End;
    public Transform prefab_Ground_0;
    public Transform prefab_Ground_1;
    public Transform prefab_Ground_2;
    public Transform prefab_Flag_Start;
    public Transform prefab_Flag_End;
    public Transform prefab_Flag_Through;
    public Material[] cubeMaterials;
    public Transform cubesStart;
    public Transform cubesEnd;
    public Transform cubesLevel;
    public Transform ground;
    /// <summary>
    /// ScreenCenter places cubes under a single finger; Cross draws a marker offset from the finger
    /// and places cubes only while a second finger is also down.
    /// </summary>
    public CenterMode centerIs = CenterMode.Cross;

    /// <summary>
    /// Distance between centres of neighbouring cubes; newCube steps exactly this far, and
    /// design_Edit derives its thresholds from it (0.22 search radius, 0.044 minimum drag, 0.121
    /// minimum gap).
    /// </summary>
    private float cubeDistance = 0.11f;

    /// <summary>
    /// Every target point taken from the ground raycast has its height forced to this value.
    /// </summary>
    private float cubeY = 0.1f;
    RaycastHit hitCenter, hit;
    Ray ray;
    bool ishit;
    Vector3 hit_p;
    Transform cubeNearest;
    /// <summary>
    /// Head of the chain, the start cube; the backward walks in saveData stop when they reach it.
    /// </summary>
    Transform cubeFirst = null;
    /// <summary>
    /// Tail of the chain; new cubes link back to it and delete_lastCube removes it.
    /// </summary>
    Transform cubeLast = null;
    
    /// <summary>
    /// cubeLast_Lookat is the spot where the most recent cube was placed or attempted, used as the
    /// origin of the minimum-drag test.
    /// </summary>
    Vector3 lookAtPosition, cubeLast_Lookat;
    /// <summary>
    /// Columns per saved row: 8 in the older format without scale, 11 in the current one with
    /// scale.
    /// </summary>
    int dataWidth_v0 = 8, dataWidth = 11;
    Camera nguiCamera;

    private bool isTouch0 = false, isTouch1 = false;
    /// <summary>
    /// Keeps the last seen touch with fingerId 0, so Cross mode still positions the marker from it
    /// after the finger lifts.
    /// </summary>
    private Touch touch0;
    
    void Awake()
    {
        me = this;
    }

    void Start()
    {
        nguiCamera = NGUITools.FindCameraForLayer(panelCenter.layer);
    }

    void Update()
    {		
        if (!app.enableControl)
            return;
        isTouch0 = false;
        isTouch1 = false;
        
        // Fingers are tracked by fingerId, not array index, so finger 1 counts as the second
        // finger even if finger 0 lifted.
        for (var i = 0; i < Input.touches.Length; i++)
        {
            if (Input.touches[i].fingerId == 0)
            {
                touch0 = Input.touches[i];
                isTouch0 = true;
            }
            else if (Input.touches[i].fingerId == 1)
            {
                isTouch1 = true;
            }
        }    
        if (app.mode == app.Mode_Edit)
        {   
            switch (centerIs)
            {
                case CenterMode.ScreenCenter:
                    if (isTouch0)
                    {
                        design_Edit(touch0.position);
                    }
                    break;
                case CenterMode.Cross:
                    lineBorder.SetActive(isTouch0);
                    panelCenter.SetActive(isTouch0);
                    // The marker follows the touch plus app.center_offset, the same point
                    // design_Edit gets below, so the cube lands under the marker rather than under
                    // the finger.
                    panelCenter.transform.position = nguiCamera.ScreenToWorldPoint(touch0.position + app.center_offset);
                    if (isTouch0 && isTouch1)
                    {
                        design_Edit(touch0.position + app.center_offset);
                    }
                	break;
            }
            
            // Edit mode turns pinch zoom off, because two fingers here mean placing cubes.
            app.enableTouchZoom = false;
        }
        else
        {
            app.enableTouchZoom = true;
        }
    }

    private void design_Edit(Vector2 position)
    {
        ray = Camera.main.ScreenPointToRay(position);
        // Only the ground layer is hit; a touch missing the ground places nothing.
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer(app.layer_ground)))
        {
            lookAtPosition.Set(hit.point.x, cubeY, hit.point.z);
        }
        else
        {
            return;
        }

        // With no start cube yet, the touch point becomes the first cube and both ends of the
        // chain.
        if (cubeFirst == null)  //铺第一块
        {
            cubeFirst = newCube(lookAtPosition);
            cubeFirst.parent = cubesStart;
            cubeLast = cubeFirst;
            return;
        }
        // Searching 0.22 around the touch finds the cube to grow from; getCubeNearest prefers
        // cubeLast whenever it lies within range.
        cubeNearest = getCubeNearest(lookAtPosition, cubeDistance * 2, true); //最近的cube
        //铺其他块
        if (cubeNearest != null && Vector3.Distance(lookAtPosition, cubeLast_Lookat) > cubeDistance * 0.4f && Vector3.Distance(lookAtPosition, cubeNearest.position) > cubeDistance * 1.1f)
        {
            cubeLast = newCube(cubeLast, cubeNearest, lookAtPosition);
        }
    }

    /// <summary>
    /// Turns the relative yaw from prev toward lookatP into a heading limited to 30 degrees either
    /// side of prev's facing, then places the cube one cubeDistance along it. Example: prev faces
    /// yaw 0 and the target lies 45 degrees right; the turn clamps to 30, giving offset
    /// (0.11·sin30, 0, 0.11·cos30) ≈ (0.055, 0, 0.095).
    /// </summary>
    private Transform newCube(Transform last, Transform prev, Vector3 lookatP)
    {
        Vector3 lookEular = Quaternion.FromToRotation(prev.forward, lookatP - prev.position).eulerAngles;
        // Pitch and roll are zeroed so only the turn about the vertical axis counts, even if prev
        // and the target differ in height.
        lookEular.x = 0;
        lookEular.z = 0;
        lookEular.y = AngleClamp(lookEular.y);
        // Turns between 30 and 180 become 30, and between 180 and 330 become 330, i.e. 30 degrees
        // to the left.
        if (lookEular.y > 30 && lookEular.y <= 180)
        {
            lookEular.y = 30;
        }
        else if (lookEular.y > 180 && lookEular.y < 330)
        {
            lookEular.y = 330;
        }
        // Sine drives x and cosine drives z because yaw 0 faces +z in Unity.
        cubeLast_Lookat = prev.position + new Vector3(cubeDistance * Mathf.Sin((lookEular.y + prev.rotation.eulerAngles.y) * Mathf.Deg2Rad), 0, cubeDistance * Mathf.Cos((lookEular.y + prev.rotation.eulerAngles.y) * Mathf.Deg2Rad));
        // If a cube already sits within 0.033 of the computed spot, nothing is created and the old
        // tail is returned; cubeLast_Lookat still moves to that spot first.
        if (getCubeNearest(cubeLast_Lookat, cubeDistance * 0.3f, true))
        {
            return last;
        }
        Transform prefabc = (Transform)Instantiate(prefab_Cube);
        prefabc.name = app.cube_Name;
        // Chained cubes go under this object, not cubesStart, which is why saveData counts both
        // containers.
        prefabc.parent = transform;
        script_prefabcube prefabscript = prefabc.GetComponent<script_prefabcube>();
        prefabscript.cubeColor = app.cubeColor;
        // The back link that delete_lastCube and saveData walk.
        prefabscript.prevCube = last;
        prefabc.position = cubeLast_Lookat;        
        prefabc.rotation = Quaternion.Euler(0, prev.rotation.eulerAngles.y + lookEular.y, 0);
        return prefabc;
    }

    /// <summary>
    /// Wraps one turn only: -30 gives 330 and 390 gives 30, while 360 stays 360.
    /// </summary>
    private float AngleClamp(float angle)
    {
        if (angle < 0)
            angle += 360;
        if (angle > 360)
            angle -= 360;
        return angle;
    }

    /// <summary>
    /// Places the start cube at the raw ground point with default rotation; it gets no prevCube.
    /// </summary>
    private Transform newCube(Vector3 point)
    {
        Transform prefabc = (Transform)Instantiate(prefab_Cube);
        prefabc.name = app.cube_Name;
        prefabc.parent = cubesStart;
        prefabc.GetComponent<script_prefabcube>().cubeColor = app.cubeColor;
        prefabc.position = point;
        // Starts the minimum-drag measurement from this cube.
        cubeLast_Lookat = point;
        return prefabc;
    }

    /// <summary>
    /// Returns the tagged cube closest to point inside radius r, or null if none. The initial 5 is
    /// larger than any radius used here.
    /// </summary>
    private Transform getCubeNearest(Vector3 point, float r, bool isContainPoint)
    {
        Transform re = null;
        float distance = 5;
        float d;
        Collider[] colliderArr = Physics.OverlapSphere(point, r);
        for (int i = 0; i < colliderArr.Length; i++)
        {
            // Any hit on cubeLast's collider returns it at once, before the tag and distance
            // checks.
            if (colliderArr[i].transform == cubeLast)
            {
                return cubeLast;
            }
            if (!colliderArr[i].CompareTag(app.tag_cube))
                continue;
            // With isContainPoint false, a cube sitting exactly at point is skipped; every call
            // here passes true.
            if (!isContainPoint)
            {
                if (colliderArr[i].transform.position.Equals(point))
                    continue;
            }
            d = Vector3.Distance(point, colliderArr[i].transform.position);
            if (d < distance)
            {
                re = colliderArr[i].transform;
                distance = d;
            }
        }
        return re;
    }

    /// <summary>
    /// Undo: steps the tail back one link and destroys the old tail. cubeFirst is not changed here.
    /// </summary>
    public void delete_lastCube()
    {
        if (cubeLast != null)
        {
            Transform t = cubeLast;
            cubeLast = cubeLast.GetComponent<script_prefabcube>().prevCube;
            Destroy(t.gameObject);
        }
    }

    public void run()
    {
        if (app.mode_isRunning)
        {
            // A start cube loaded from data may exist without cubeFirst set, so the first child of
            // cubesStart is used.
            if (cubeFirst == null && cubesStart.childCount > 0)
            {
                cubeFirst = cubesStart.GetChild(0);
            }
            if (cubeFirst != null)
            {
                //相机跟随
                if (cubeFirst.GetComponent<MeshRenderer>().isVisibleFrom(Camera.main) == false)
                {
                    // Casts a ray through the screen centre; moving the camera in x and z by the
                    // gap between that hit and the cube brings the cube back under the centre
                    // while keeping height.
                    Ray centerRay = Camera.main.ScreenPointToRay(new Vector3(Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2, 0));
                    if (Physics.Raycast(centerRay, out hitCenter))
                    {
                        Camera.main.transform.Translate(cubeFirst.position.x - hitCenter.point.x, 0, cubeFirst.position.z - hitCenter.point.z, Space.World);
                    }                    
                }
                //向cube方向走
                cubeFirst.rigidbody.AddForce(cubeFirst.forward, ForceMode.Impulse);
            }            
        }
    }

    /// <summary>
    /// 是否掉下去了
    /// </summary>
    public bool verifyWin()
    {
        // Starts true, so with no end cubes this returns true; a single end cube that is not down
        // makes it false.
        bool re = true;
        for (int i = 0; i < cubesEnd.childCount; i++)
        {
            if (!cubesEnd.GetChild(i).GetComponent<script_prefabcube>().isDown())
            {
                re = false;
                break;
            }
        }
        return re;
    }

    /// <summary>
    /// Scales the vector so its larger horizontal component becomes ±1 and drops y. Example: (2, 0,
    /// 4) gives mf = min(0.5, 0.25) = 0.25 and returns (0.5, 0, 1). A zero component yields
    /// infinity, which Min then ignores.
    /// </summary>
    private Vector3 getForce(Vector3 force)
    {
        float mf1 = 1;
        float mf2 = mf1 / Mathf.Abs(force.x);
        float mf3 = mf1 / Mathf.Abs(force.z);
        float mf = Mathf.Min(mf2, mf3);
        return new Vector3(force.x * mf, 0, force.z * mf);
    }

    public void saveData(string filename, bool isSaveScreen, bool isSaveCubes)
    {
        if (isSaveScreen)
        {
            app.CaptureCamera(Camera.main, filename + ".png");
        }

        Transform t;
        //准备数据，相机，cube
        int dataRowCount = 1;
        if (isSaveCubes)
        {
            // One row per cube in both containers, plus the camera row.
            dataRowCount += cubesStart.childCount + transform.childCount;
        }
        float[] data = new float[dataRowCount * dataWidth];
        int row = 0;
        //相机
        setData(ref data, row, 0, Camera.main.transform.position.x);
        setData(ref data, row, 1, Camera.main.transform.position.y);
        setData(ref data, row, 2, Camera.main.transform.position.z);
        setData(ref data, row, 3, Camera.main.transform.rotation.eulerAngles.x);
        setData(ref data, row, 4, Camera.main.transform.rotation.eulerAngles.y);
        setData(ref data, row, 5, Camera.main.transform.rotation.eulerAngles.z);
        setData(ref data, row, 6, Camera.main.GetComponent<script_camera>().distance);
        // Column 7 of the camera row marks the 11-column format; loadData treats 0 there as the
        // older 8-column one.
        setData(ref data, row, 7, 1);

        if (isSaveCubes)
        {
            if (cubeFirst != null)
            {
                //cubeFirst
                row++;
                // Type 0 marks the start cube.
                setData(ref data, row, 0, 0);
                setCubeData(ref data, row, cubeFirst);
            }
            //cubes
            t = cubeLast;
            // The chain is walked from the tail, so rows fill from the end upward and the file
            // lists cubes first to last. Example: a start cube and three chained cubes give 5
            // rows; cubeFirst in row 1, cubeLast in row 4, its predecessors in rows 3 and 2.
            row = dataRowCount;
            while (t != null && t != cubeFirst)
            {
                row--;
                setData(ref data, row, 0, 1);
                setCubeData(ref data, row, t);
                t = t.GetComponent<script_prefabcube>().prevCube;
            }            
        }
        // "dat.dat" is appended straight to the name given, with no separator.
        app.saveData(filename + "dat.dat", data);
    }

    public void loadData(float[] data)
    {
        if (data != null && data.Length > 0)
        {
            int dW = dataWidth;
            // Only the camera row's column 7 is checked to choose the row width for the whole
            // array.
            if (data[7] == 0)
            {
                dW = dataWidth_v0;
            }
            // Integer division drops any trailing partial row.
            int rowCount = data.Length / dW;
            //读取相机
            Camera.main.transform.position = new Vector3(getData(data, dW, 0, 0), getData(data, dW, 0, 1), getData(data, dW, 0, 2));
            Camera.main.transform.rotation = Quaternion.Euler(new Vector3(getData(data, dW, 0, 3), getData(data, dW, 0, 4), getData(data, dW, 0, 5)));
            Camera.main.GetComponent<script_camera>().distance = getData(data, dW, 0, 6);

            //读取cube
            for (int row = 1; row < rowCount; row++)
            {
                Transform t = null;
                //cube_start、cube
                switch ((int)getData(data, dW, row, 0))
                {
                    case 0: //cube_start
                        t = (Transform)Instantiate(prefab_Cube_Start);
                        t.name = app.cubeStart_Name;
                        t.parent = cubesStart;
                        cubeFirst = t;
                        cubeLast = t;
                        break;
                    case 1: //cube
                        t = (Transform)Instantiate(prefab_Cube);
                        t.name = app.cube_Name;
                        t.parent=transform;
                        t.GetComponent<script_prefabcube>().prevCube = cubeLast;
                        cubeLast = t;
                        break;
                }
                // Objects created here are added to whatever is already present; newDesign clears
                // the containers beforehand if needed.
                getCubeData(data, dW, row, t);
            }
        }
    }

    //新建设计
    public void newDesign()
    {
        int i = 0;
        for (i = transform.childCount - 1; i >= 0; i--)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
        for (i = cubesStart.childCount - 1; i >= 0; i--)
        {
            Destroy(cubesStart.GetChild(i).gameObject);
        }
        for (i = cubesEnd.childCount - 1; i >= 0; i--)
        {
            Destroy(cubesEnd.GetChild(i).gameObject);
        }
    }

    

    /// <summary>
    /// Always writes with the current 11-column width. Example: row 2, column 3 sets index 11·2+3 =
    /// 25.
    /// </summary>
    private void setData(ref float[] data, int row, int col, float value)
    {
        data[dataWidth * row + col] = value;
    }

    /// <summary>
    /// The width is passed in so older 8-column arrays can be read.
    /// </summary>
    private float getData(float[] data, int dataW, int row, int col)
    {
        return data[dataW * row + col];
    }

    /// <summary>
    /// Fills columns 1–10; column 0 is left for the type code the caller writes.
    /// </summary>
    private void setCubeData(ref float[] data, int row, Transform cube)
    {
        setData(ref data, row, 1, cube.position.x);
        setData(ref data, row, 2, cube.position.y);
        setData(ref data, row, 3, cube.position.z);
        setData(ref data, row, 4, cube.rotation.eulerAngles.x);
        setData(ref data, row, 5, cube.rotation.eulerAngles.y);
        setData(ref data, row, 6, cube.rotation.eulerAngles.z);
        setData(ref data, row, 7, cube.localScale.x);
        setData(ref data, row, 8, cube.localScale.y);
        setData(ref data, row, 9, cube.localScale.z);
        setData(ref data, row, 10, cube.GetComponent<script_prefabcube>().cubeColor);
    }
    private void getCubeData(float[] data, int dataW, int row, Transform cube)
    {
        cube.position = new Vector3(getData(data, dataW, row, 1), getData(data, dataW, row, 2), getData(data, dataW, row, 3));
        cube.rotation = Quaternion.Euler(new Vector3(getData(data, dataW, row, 4), getData(data, dataW, row, 5), getData(data, dataW, row, 6)));
        // In the 8-column format column 7 is the colour and scale keeps the prefab value; in the
        // 11-column format columns 7–9 are scale and 10 the colour. Any other width sets only
        // position and rotation.
        switch (dataW)
        {
            case 8:
                cube.GetComponent<script_prefabcube>().cubeColor = getData(data, dataW, row, 7);
                break;
            case 11:
                cube.localScale = new Vector3(getData(data, dataW, row, 7), getData(data, dataW, row, 8), getData(data, dataW, row, 9));
                cube.GetComponent<script_prefabcube>().cubeColor = getData(data, dataW, row, 10);
                break;
        }
    }

    /// <summary>
    /// Like setCubeData but without a colour, for ground pieces and flags.
    /// </summary>
    private void setObjData(ref float[] data, int row, Transform obj)
    {
        setData(ref data, row, 1, obj.position.x);
        setData(ref data, row, 2, obj.position.y);
        setData(ref data, row, 3, obj.position.z);
        setData(ref data, row, 4, obj.rotation.eulerAngles.x);
        setData(ref data, row, 5, obj.rotation.eulerAngles.y);
        setData(ref data, row, 6, obj.rotation.eulerAngles.z);
        setData(ref data, row, 7, obj.localScale.x);
        setData(ref data, row, 8, obj.localScale.y);
        setData(ref data, row, 9, obj.localScale.z);
    }

    /// <summary>
    /// Reads scale at fixed columns 7–9, so it only matches 11-column rows.
    /// </summary>
    private void getObjData(float[] data, int dataW, int row, Transform obj)
    {
        obj.position = new Vector3(getData(data, dataW, row, 1), getData(data, dataW, row, 2), getData(data, dataW, row, 3));
        obj.rotation = Quaternion.Euler(new Vector3(getData(data, dataW, row, 4), getData(data, dataW, row, 5), getData(data, dataW, row, 6)));
        obj.localScale = new Vector3(getData(data, dataW, row, 7), getData(data, dataW, row, 8), getData(data, dataW, row, 9));
    }

    public void saveLevelData(string filename, bool isSaveScreen)
    {
        if (isSaveScreen)
        {
            app.CaptureCamera(Camera.main, filename + ".png");
        }

        // GetComponentsInChildren also finds nested cubes and, if present, one on cubesLevel
        // itself.
        script_prefabcube[] SPs = cubesLevel.GetComponentsInChildren<script_prefabcube>();
        //准备数据，相机，cube，ground
        int dataRowCount = 1 + cubesStart.childCount + cubesEnd.childCount + SPs.Length + ground.childCount;
        float[] data = new float[dataRowCount * dataWidth];
        int row = 0;
        //相机
        setData(ref data, row, 0, Camera.main.transform.position.x);
        setData(ref data, row, 1, Camera.main.transform.position.y);
        setData(ref data, row, 2, Camera.main.transform.position.z);
        setData(ref data, row, 3, Camera.main.transform.rotation.eulerAngles.x);
        setData(ref data, row, 4, Camera.main.transform.rotation.eulerAngles.y);
        setData(ref data, row, 5, Camera.main.transform.rotation.eulerAngles.z);
        setData(ref data, row, 6, Camera.main.GetComponent<script_camera>().distance);
        setData(ref data, row, 7, 1);
        //cube_start
        for (int i = 0; i < cubesStart.childCount; i++)
        {
            row++;
            setData(ref data, row, 0, 0);
            setCubeData(ref data, row, cubesStart.GetChild(i));
        }
        //cube_end
        for (int i = 0; i < cubesEnd.childCount; i++)
        {
            row++;
            // Type 3 marks end cubes.
            setData(ref data, row, 0, 3);
            setCubeData(ref data, row, cubesEnd.GetChild(i));
        }
        //cube cube_ground
        for (int i = 0; i < SPs.Length; i++)
        {
            row++;
            // Type is told apart by the GameObject name. The name must stay app.cube_ground_Name, as
            // set in loadLevelData.
            if (SPs[i].name.Equals(app.cube_ground_Name))
            {
                setData(ref data, row, 0, 2);
            }
            else
            {
                setData(ref data, row, 0, 1);
            }
            setCubeData(ref data, row, SPs[i].transform);
        }
        //ground
        for (int i = 0; i < ground.childCount; i++)
        {
            row++;
            // Ground type codes depend on exact child names, the same names loadLevelData assigns:
            // ground_0–2 map to 10–12 and the three flags to 20–22.
            if (ground.GetChild(i).name.Equals("ground_0"))
            {
                setData(ref data, row, 0, 10);
            }
            else if (ground.GetChild(i).name.Equals("ground_1"))
            {
                setData(ref data, row, 0, 11);
            }
            else if (ground.GetChild(i).name.Equals("ground_2"))
            {
                setData(ref data, row, 0, 12);
            }
            else if (ground.GetChild(i).name.Equals("flag_start"))
            {
                setData(ref data, row, 0, 20);
            }
            else if (ground.GetChild(i).name.Equals("flag_end"))
            {
                setData(ref data, row, 0, 21);
            }
            else if (ground.GetChild(i).name.Equals("flag_through"))
            {
                setData(ref data, row, 0, 22);
            }
            setObjData(ref data, row, ground.GetChild(i));
        }
        app.saveData(filename + "dat.dat", data);
    }

    /// <summary>
    /// Always reads 11-column rows with no format check, unlike loadData. Cubes placed here go
    /// under cubesLevel with no prevCube link, so only the start cube joins the chain.
    /// </summary>
    public void loadLevelData(float[] data)
    {
        if (data != null && data.Length > 0)
        {
            int dW = dataWidth;
            int rowCount = data.Length / dW;
            //读取相机
            Camera.main.transform.position = new Vector3(getData(data, dW, 0, 0), getData(data, dW, 0, 1), getData(data, dW, 0, 2));
            Camera.main.transform.rotation = Quaternion.Euler(new Vector3(getData(data, dW, 0, 3), getData(data, dW, 0, 4), getData(data, dW, 0, 5)));
            Camera.main.GetComponent<script_camera>().distance = getData(data, dW, 0, 6);

            //读取cube、ground
            for (int row = 1; row < rowCount; row++)
            {
                Transform t = null;
                switch ((int)getData(data, dW, row, 0))
                {
                    case 0: //cube_start
                        t = (Transform)Instantiate(prefab_Cube_Start);
                        t.name = app.cubeStart_Name;
                        t.parent = cubesStart;
                        // Each start cube loaded replaces cubeFirst and cubeLast, so the last one
                        // in the data wins.
                        cubeFirst = t;
                        cubeLast = t;
                        getCubeData(data, dW, row, t);
                        break;
                    case 1: //cube
                        t = (Transform)Instantiate(prefab_Cube);
                        t.name = app.cube_Name;
                        t.parent = cubesLevel;
                        getCubeData(data, dW, row, t);
                        break;
                    case 2: //cube_ground
                        t = (Transform)Instantiate(prefab_Cube_Ground);
                        t.name = app.cube_ground_Name;
                        t.parent = cubesLevel;
                        getCubeData(data, dW, row, t);
                        break;
                    case 3: //cube_end
                        t = (Transform)Instantiate(prefab_Cube_End);
                        t.name = app.cubeEnd_Name;
                        t.parent = cubesEnd;
                        getCubeData(data, dW, row, t);
                        break;
                    case 10: //ground_0
                        t = (Transform)Instantiate(prefab_Ground_0);
                        t.name = "ground_0";
                        t.parent = ground;
                        // Ground pieces and flags restore scale but carry no colour.
                        getObjData(data, dW, row, t);
                        break;
                    case 11://ground_1
                        t = (Transform)Instantiate(prefab_Ground_1);
                        t.name = "ground_1";
                        t.parent = ground;
                        getObjData(data, dW, row, t);
                        break;
                    case 12://ground_2
                        t = (Transform)Instantiate(prefab_Ground_2);
                        t.name = "ground_2";
                        t.parent = ground;
                        getObjData(data, dW, row, t);
                        break;
                    case 20://flag_start
                        t = (Transform)Instantiate(prefab_Flag_Start);
                        t.name = "flag_start";
                        t.parent = ground;
                        getObjData(data, dW, row, t);
                        break;
                    case 21://flag_end
                        t = (Transform)Instantiate(prefab_Flag_End);
                        t.name = "flag_end";
                        t.parent = ground;
                        getObjData(data, dW, row, t);
                        break;
                    case 22://flag_through
                        t = (Transform)Instantiate(prefab_Flag_Through);
                        t.name = "flag_through";
                        t.parent = ground;
                        getObjData(data, dW, row, t);
                        break;
                }
            }
        }
    }

    //新建关卡
    public void newLevel()
    {
        int i = 0;
        for (i = transform.childCount - 1; i >= 0; i--)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
        for (i = cubesStart.childCount - 1; i >= 0; i--)
        {
            Destroy(cubesStart.GetChild(i).gameObject);
        }
        for (i = cubesLevel.childCount - 1; i >= 0; i--)
        {
            Destroy(cubesLevel.GetChild(i).gameObject);
        }
        for (i = cubesEnd.childCount - 1; i >= 0; i--)
        {
            Destroy(cubesEnd.GetChild(i).gameObject);
        }
        for (i = ground.childCount - 1; i >= 0; i--)
        {
            Destroy(ground.GetChild(i).gameObject);
        }
    }

    public enum CenterMode
    {
        ScreenCenter,
        Cross
    }
}
