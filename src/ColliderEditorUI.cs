/*
 * Runs an in-scene editor for outlining colliders on effect prefabs: Start loads every prefab
 * under effectPath, builds one list row per effect and shows the first. ShowData spawns the chosen
 * prefab at bornPoint and redraws its saved rectangle or circle with the LineRenderer carried by
 * topLeft, while Update lets the mouse draw a new outline in the current mode. AddProduct turns
 * the drawn corners or radius into offsets from the spawned instance and stores them on the
 * selected row, and ProductExcel writes all rows to a tab-separated file. The corner objects,
 * drawListPoint, bornObject and currentSellect are shared by all these paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class ColliderEditorUI : MonoBehaviour
{
    public Button nextBtn;
    public Button preBtn;
    public Button clearBtn;
    public Button clearAllBtn;
    public Button retPlay;
    public Button pausePlay;
    public Button addProdcut;
    public Button sureExcel;
    public Button changeBgColor;

    public Button changeColliderType;
    public Image bgImage;

    public Text instanceName;
    public Text tip;

    public GameObject listBar;
    public Transform content;
    public ScrollRect scrollRect;

    /// <summary>
    /// Prefabs to outline; any entries already present stay first and LoadObject appends the
    /// prefabs it finds, and each one's position here becomes its row's index.
    /// </summary>
    public List<GameObject> effectObjects;
    public Transform bornPoint;
    /// <summary>
    /// Drawing mode that AddProduct uses when it saves; ChangeColliderType keeps it in step with
    /// isDrawCirCle.
    /// </summary>
    public ColliderTypeStr colliderType = ColliderTypeStr.Rectancle;


    /// <summary>
    /// One row per effect in effectObjects order, so a row's index is also its position here, which
    /// NextClick and PreClick rely on.
    /// </summary>
    private List<ColliderUIData> colliderList = new List<ColliderUIData>();

    /// <summary>
    /// Chooses which mouse handler Update runs each frame: DrawCircle when true, DrawRecTangle
    /// otherwise.
    /// </summary>
    public bool isDrawCirCle = false;
    public bool isBlackBg = false;
    /// <summary>
    /// Number of points on a circle outline; angle is derived from it once, in Start.
    /// </summary>
    public int pointCount = 10;

    public GameObject prefabs;

    /// <summary>
    /// topLeft is an instance of prefabs and carries the LineRenderer; the other three corners are
    /// bare objects whose positions only hold the rectangle's corners, and topLeft also holds a
    /// circle's centre.
    /// </summary>
    private GameObject topLeft;
    private GameObject bottomLeft;
    private GameObject topRight;
    private GameObject bottomRight;

    /// <summary>
    /// Outline points rebuilt before each redraw; the LineRenderer gets one extra slot that repeats
    /// the first point to close the loop.
    /// </summary>
    private List<Vector3> drawListPoint = new List<Vector3>();
    private LineRenderer lineRenderer;
    /// <summary>
    /// Circle radius from the latest drag in DrawCircle, measured in the XY plane; AddProduct
    /// stores it as every offset.
    /// </summary>
    public float radius;
    private float angle;
    /// <summary>
    /// Position in colliderList of the shown row, set by ShowData and stepped by NextClick and
    /// PreClick.
    /// </summary>
    private int index;
    /// <summary>
    /// The one live instance of the shown prefab; ShowData destroys it before spawning the next,
    /// and offsets are measured from its position.
    /// </summary>
    private GameObject bornObject;
    private ParticleSystem particle;
    /// <summary>
    /// The row that AddProduct and Clear act on and whose focus ShowData changes.
    /// </summary>
    private ColliderUIData currentSellect;


    /// <summary>
    /// Header cells for the export, in the same order as the ten values ProductExcel writes per
    /// row.
    /// </summary>
    private readonly string[] ColumnsStr = { "名称", "碰撞类型", "左上角X偏移", "左上角Y偏移", "右上角X偏移", "右上角Y偏移",
        "右下角X偏移", "右下角Y偏移", "左下角X偏移", "左下角Y偏移"};

    /// <summary>
    /// Offset from bornPoint to the world point at the screen's bottom-left corner, divided by the
    /// orthographic size in Start, so Update can keep bornPoint at the same screen spot when
    /// zooming.
    /// </summary>
    private float cameraSizeRatioX;
    private float cameraSizeRatioY;

    /// <summary>
    /// Folder searched for prefabs; LoadObject needs the files found here to lie under
    /// Application.dataPath.
    /// </summary>
    public string effectPath = string.Empty;
    /// <summary>
    /// Hooks each button to its handler; the keys in BtnDown reach the same methods.
    /// </summary>
    private void Awake()
    {
        retPlay.onClick.AddListener(RetPlay);
        pausePlay.onClick.AddListener(PausePlay);
        nextBtn.onClick.AddListener(NextClick);
        preBtn.onClick.AddListener(PreClick);
        addProdcut.onClick.AddListener(AddProduct);
        clearBtn.onClick.AddListener(Clear);
        clearAllBtn.onClick.AddListener(ClearAll);
        changeColliderType.onClick.AddListener(ChangeColliderType);
        changeBgColor.onClick.AddListener(ChangeBgColor);
        sureExcel.onClick.AddListener(ProductExcel);
    }
    void Start()
    {
        // 10 gives 36 and 7 gives about 51.43, so the points close the circle evenly.
        angle = 360f / pointCount;
        // Only topLeft comes from the prefab, since its LineRenderer draws every outline.
        topLeft = Instantiate(prefabs);
        bottomLeft = new GameObject("bottomLeft");
        topRight = new GameObject("topRight");
        bottomRight = new GameObject("bottomRight");

        lineRenderer = topLeft.GetComponent<LineRenderer>();

        // Loads before the loop so that the found prefabs get rows too.
        LoadObject();
        for (int i = 0; i < effectObjects.Count; i++)
        {
            var objName = effectObjects[i].name;
            var temp = Instantiate(listBar, content);
            var tempData = temp.GetComponent<ColliderUIData>();
            // The row's index is its position in colliderList, which NextClick and PreClick use to
            // step.
            tempData.index = i;
            tempData.SetText(objName);
            // tempData is declared inside the loop, so each click action captures its own row.
            tempData.SetAction(() =>
            {
                ShowData(tempData);
            });
            tempData.productObject = effectObjects[i];
            colliderList.Add(tempData);
        }
        // Sizes the scroll content only after all rows exist, since it counts them.
        ExtendContent();
        // Shows the first effect so an instance and its saved outline are on screen before any
        // click.
        if (colliderList.Count > 0)
        {
            ShowData(colliderList[0]);
        }
        // Measured after ShowData, from bornPoint's starting place. Example: camera at origin,
        // 16:9, size 5 gives bottom-left (-8.889,-5); bornPoint (2,1) gives ratios -2.178 and
        // -1.2, and at size 10 Update puts bornPoint at (4,2), the same screen spot.
        float orthographicSize = Camera.main.orthographicSize;
        Vector3 v = Camera.main.ScreenToWorldPoint(Vector3.zero);
        Vector3 dis = v - bornPoint.transform.position;
        cameraSizeRatioX = dis.x / orthographicSize;
        cameraSizeRatioY = dis.y / orthographicSize;
    }
    /// <summary>
    /// Works only in the Unity Editor, where AssetDatabase exists. Each absolute path is made
    /// project-relative: dataPath /Proj/Assets and file /Proj/Assets/Fx/a.prefab give
    /// Assets/Fx/a.prefab.
    /// </summary>
    public void LoadObject()
    {
        foreach (string file in GetAllEffectPath())
        {
            effectObjects.Add(UnityEditor.AssetDatabase.LoadAssetAtPath<GameObject>("Assets" + file.Substring(Application.dataPath.Length)));
        }
    }
    /// <summary>
    /// Returns absolute paths of every file under effectPath, at any depth, whose name ends in
    /// .prefab; .prefab.meta files do not match.
    /// </summary>
    public string[] GetAllEffectPath()
    {
        var files = from s in Directory.GetFiles(effectPath, @"*.*", SearchOption.AllDirectories)
                    where s.EndsWith(".prefab")
                    select s;
        // The query is deferred, so this loop and ToArray each run the directory search.
        foreach (var f in files)
        {
            Debug.Log(f);
        }
        return files.ToArray();
    }
    /// <summary>
    /// Makes the scroll content tall enough for every row plus four rows of slack, taking the first
    /// row's height for all; 20 rows of 40 give 800 + 160 = 960.
    /// </summary>
    public void ExtendContent()
    {
        if (colliderList.Count > 0)
        {
            float fitHeight = 0;
            var listSizeDelta = colliderList[0].GetComponent<RectTransform>().sizeDelta;
            for (int i = 0; i < colliderList.Count; i++)
            {
                fitHeight += listSizeDelta.y;
            }
            var contentSize = content.GetComponent<RectTransform>().sizeDelta;
            contentSize.y = fitHeight + listSizeDelta.y * 4;
            content.GetComponent<RectTransform>().sizeDelta = contentSize;
        }
    }
    /// <summary>
    /// Scrolls so the row sits at the same fraction of the scroll range as of the content height,
    /// where 1 is the top.
    /// </summary>
    public void ScrollToPos(ColliderUIData colliderUIData)
    {
        var contentSize = content.GetComponent<RectTransform>().sizeDelta;

        if (colliderUIData != null)
        {
            var anchoredPosition = colliderUIData.GetComponent<RectTransform>().anchoredPosition;
            // A row 400 down in content 960 tall gives 1 - 400/960, about 0.583.
            float exValue = (1 - (Mathf.Abs(anchoredPosition.y)) / (contentSize.y));
            scrollRect.verticalNormalizedPosition = exValue;
        }
    }
    /// <summary>
    /// Selects a row, respawns its prefab at bornPoint and redraws the outline from the row's
    /// stored type and offsets, setting the line positions directly rather than through
    /// DrawRecTangle or DrawCircle.
    /// </summary>
    public void ShowData(ColliderUIData colliderUIData)
    {
        if (colliderUIData != null)
        {
            // The previous row gets SetFocus(true) and the new one SetFocus(false), in that order,
            // so selecting the same row again leaves it with false.
            if (currentSellect != null)
            {
                currentSellect.SetFocus(true);
            }
            colliderUIData.SetFocus(false);
            currentSellect = colliderUIData;
            index = colliderUIData.index;
            // With no prefab on the row, the previous instance stays and the outline is measured
            // from it.
            if (bornPoint != null && colliderUIData.productObject != null)
            {
                if (bornObject != null)
                {
                    Destroy(bornObject);
                }
                // Spawns with the prefab's own rotation, and RetPlay then restarts the first
                // particle system found in it.
                bornObject = Instantiate(colliderUIData.productObject,
                    bornPoint.transform.position, colliderUIData.productObject.transform.rotation);
                instanceName.text = bornObject.name;
                particle = bornObject.GetComponentInChildren<ParticleSystem>();
                RetPlay();
            }
            // Cleared here so points from an earlier outline never carry into this one.
            drawListPoint.Clear();
            var tempTransForm = bornObject.transform;
            // Each offset points toward its corner's own side; a negative one crosses over. Centre
            // (2,1) with x1 = 1.5, y1 = 0.8 puts top-left at (0.5,1.8).
            if (colliderUIData.colliderType == ColliderTypeStr.Rectancle)
            {
                var tempPosition = topLeft.transform.position;
                tempPosition.x = tempTransForm.position.x - colliderUIData.x1;
                tempPosition.y = tempTransForm.position.y + colliderUIData.y1;
                topLeft.transform.position = tempPosition;


                tempPosition = topRight.transform.position;
                tempPosition.x = tempTransForm.position.x + colliderUIData.x2;
                tempPosition.y = tempTransForm.position.y + colliderUIData.y2;
                topRight.transform.position = tempPosition;

                tempPosition = bottomRight.transform.position;
                tempPosition.x = tempTransForm.position.x + colliderUIData.x3;
                tempPosition.y = tempTransForm.position.y - colliderUIData.y3;
                bottomRight.transform.position = tempPosition;

                tempPosition = bottomLeft.transform.position;
                tempPosition.x = tempTransForm.position.x - colliderUIData.x4;
                tempPosition.y = tempTransForm.position.y - colliderUIData.y4;
                bottomLeft.transform.position = tempPosition;


                drawListPoint.Add(topLeft.transform.position);
                drawListPoint.Add(topRight.transform.position);
                drawListPoint.Add(bottomRight.transform.position);
                drawListPoint.Add(bottomLeft.transform.position);

                //设置点的个数
                lineRenderer.positionCount = drawListPoint.Count + 1;
                for (int i = 0; i < drawListPoint.Count; i++)
                {
                    lineRenderer.SetPosition(i, drawListPoint[i]);
                }
                //点悬着闭合起来
                if (drawListPoint.Count > 0)
                {
                    lineRenderer.SetPosition(drawListPoint.Count, drawListPoint[0]);
                }
            }
            else if (colliderUIData.colliderType == ColliderTypeStr.Circle)
            {

                // A circle reuses topLeft as its centre, placed on the instance, and x1 as its
                // radius.
                topLeft.transform.position = tempTransForm.position;
                Vector3 p = topLeft.transform.position + Vector3.right * colliderUIData.x1;
                drawListPoint.Add(p);
                Quaternion quaternion = topLeft.transform.rotation;
                // Points go clockwise from +X by angle each step; with 10 points and radius 2 the
                // second lies at -36 degrees, about (1.618,-1.176) from the centre.
                for (int i = 1; i < pointCount; i++)
                {
                    Quaternion euler = Quaternion.Euler(quaternion.eulerAngles.x,
                    quaternion.eulerAngles.y,
                    quaternion.eulerAngles.z - angle * i);
                    p = topLeft.transform.position + euler * Vector3.right * colliderUIData.x1;
                    drawListPoint.Add(p);
                }

                //设置点的个数
                lineRenderer.positionCount = drawListPoint.Count + 1;
                for (int i = 0; i < drawListPoint.Count; i++)
                {
                    lineRenderer.SetPosition(i, drawListPoint[i]);
                }
                //点悬着闭合起来
                if (drawListPoint.Count > 0)
                {
                    // pointCount equals drawListPoint.Count here, since the loop adds pointCount -
                    // 1 points after the first.
                    lineRenderer.SetPosition(pointCount, drawListPoint[0]);
                }
            
            }
        }
    }
    /// <summary>
    /// Stop before Play makes the effect start over instead of resuming, also after PausePlay.
    /// </summary>
    public void RetPlay()
    {
        if (particle != null)
        {
            particle.Stop();
            particle.Play();
        }
    }
    /// <summary>
    /// Freezes the effect in place until RetPlay starts it over.
    /// </summary>
    public void PausePlay()
    {
        if (particle != null)
        {
            particle.Pause();
        }
    }
    /// <summary>
    /// Steps to the next row and wraps past the end: row 9 of 10 gives 10 % 10 = 0.
    /// </summary>
    public void NextClick()
    {
        index++;
        index = index % colliderList.Count;
        ShowData(colliderList[index]);
        ScrollToPos(colliderList[index]);

    }
    /// <summary>
    /// Steps back and wraps from the first row to the last.
    /// </summary>
    public void PreClick()
    {
        index--;
        if (index < 0)
        {
            index = colliderList.Count - 1;
        }
        ShowData(colliderList[index]);
        ScrollToPos(colliderList[index]);

    }
    /// <summary>
    /// Saves the outline now on screen into the selected row as offsets from the instance;
    /// currentSellect is set whenever bornObject is, since ShowData sets both.
    /// </summary>
    public void AddProduct()
    {
        if (bornObject != null)
        {
            tip.text = string.Empty;
            var tempPosition = bornObject.transform.position;
            // Uses the current drawing mode, not the row's stored type, and then stores that mode
            // on the row.
            if (colliderType == ColliderTypeStr.Rectancle)
            {
                Vector3 tempTopLeft = topLeft.transform.position;
                Vector3 tempTopRight = topRight.transform.position;
                Vector3 tempBottomRight = bottomRight.transform.position;
                Vector3 tempBottomLeft = bottomLeft.transform.position;
                // Each offset is measured toward its corner's own side, the sign ShowData applies,
                // so a rectangle dragged up or left, or off the instance, is shown again as drawn.
                currentSellect.x1 = tempPosition.x - tempTopLeft.x;
                currentSellect.y1 = tempTopLeft.y - tempPosition.y;

                currentSellect.x2 = tempTopRight.x - tempPosition.x;
                currentSellect.y2 = tempTopRight.y - tempPosition.y;


                // bottomRight at (3,0.2) with the instance at (2,1) gives x3 = 1 and y3 = 0.8.
                currentSellect.x3 = tempBottomRight.x - tempPosition.x;
                currentSellect.y3 = tempPosition.y - tempBottomRight.y;

                currentSellect.x4 = tempPosition.x - tempBottomLeft.x;
                currentSellect.y4 = tempPosition.y - tempBottomLeft.y;
            }
            else if (colliderType == ColliderTypeStr.Circle)
            {
                // All eight values take radius, so ShowData can read the circle back from x1.
                currentSellect.x1 = radius;
                currentSellect.y1 = radius;

                currentSellect.x2 = radius;
                currentSellect.y2 = radius;


                currentSellect.x3 = radius;
                currentSellect.y3 = radius;

                currentSellect.x4 = radius;
                currentSellect.y4 = radius;
            }
            currentSellect.colliderType = colliderType;
            currentSellect.AddToPoduct();
        }
    }
    /// <summary>
    /// Writes a header line and one tab-separated line per row, GB2312-encoded, to a new file in
    /// persistentDataPath named by the time to the second; it has the .xls extension but holds
    /// plain text.
    /// </summary>
    public void ProductExcel()
    {
        string p = Application.persistentDataPath;


        // FileMode.CreateNew throws IOException if that name already exists, as with two exports
        // in the same second.
        string path = Path.Combine(p, DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".xls");
        tip.text = "生成路径：" + path;
        Debug.Log(path);
        // Both are disposed when the method leaves, also when a line below throws.
        using FileStream fs = new FileStream(path, FileMode.CreateNew, FileAccess.Write);
        using StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.GetEncoding("GB2312"));

        // Rows never saved are still written, with whatever values they hold.
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < ColumnsStr.Length; i++)
        {
            //添加表格头文件行
            sb.Append(ColumnsStr[i] + "\t");
        }
        sb.Append(Environment.NewLine);
        for (int j = 0; j < colliderList.Count; j++)
        {
            ColliderUIData tempData = colliderList[j];
            sb.Append(tempData.productObject.name + "\t");
            sb.Append(tempData.colliderType.ToString() + "\t");
            // f3 gives three decimals: 1.5 becomes 1.500.
            sb.Append(tempData.x1.ToString("f3") + "\t");
            sb.Append(tempData.y1.ToString("f3") + "\t");
            sb.Append(tempData.x2.ToString("f3") + "\t");
            sb.Append(tempData.y2.ToString("f3") + "\t");
            sb.Append(tempData.x3.ToString("f3") + "\t");
            sb.Append(tempData.y3.ToString("f3") + "\t");
            sb.Append(tempData.x4.ToString("f3") + "\t");
            sb.Append(tempData.y4.ToString("f3") + "\t");
            // Each line ends in a tab before the line break.
            sb.Append(Environment.NewLine);
        }
        sw.Write(sb.ToString());

        sw.Flush();
        fs.Flush();

        sw.Close();
        sw.Dispose();
        fs.Close();
        fs.Dispose();
    }
    /// <summary>
    /// Clears only the selected row and hides the outline by dropping all line points.
    /// </summary>
    public void Clear()
    {
        if (currentSellect != null)
        {
            currentSellect.Clear();
            lineRenderer.positionCount = 0;
        }
    }
    /// <summary>
    /// Clears every row but leaves the outline on screen.
    /// </summary>
    public void ClearAll()
    {
        for (int i = 0; i < colliderList.Count; i++)
        {
            colliderList[i].Clear();
        }
    }
    /// <summary>
    /// Toggles the drawing mode, keeps colliderType in step with the flag and drops the current
    /// outline.
    /// </summary>
    public void ChangeColliderType()
    {
        isDrawCirCle = !isDrawCirCle;
        if (isDrawCirCle)
        {
            colliderType = ColliderTypeStr.Circle;
        }
        else
        {
            colliderType = ColliderTypeStr.Rectancle;
        }
        lineRenderer.positionCount = 0;


    }
    /// <summary>
    /// Swaps the background between black and white and gives the line the opposite colour so it
    /// stays visible.
    /// </summary>
    public void ChangeBgColor()
    {
        if (isBlackBg)
        {
            bgImage.color = Color.white;
            lineRenderer.startColor = Color.black;
            lineRenderer.endColor = Color.black;
            isBlackBg = false;
        }
        else
        {
            bgImage.color = Color.black;
            lineRenderer.startColor = Color.white;
            lineRenderer.endColor = Color.white;
            isBlackBg = true;
        }

    }
    /// <summary>
    /// Each frame runs the mouse handler for the current mode, then the key shortcuts, then the
    /// wheel zoom.
    /// </summary>
    private void Update()
    {
        if (isDrawCirCle)
        {
            DrawCircle();
        }
        else
        {
            DrawRecTangle();
        }
        BtnDown();
        
        // Wheel down zooms out: orthographicSize grows by 0.5 while at most 20, so it tops out at
        // 20.5, and fieldOfView grows by 2 up to 102.
        if (Input.GetAxis("Mouse ScrollWheel") < 0)
        {
            if (Camera.main.fieldOfView <= 100)
            {
                Camera.main.fieldOfView += 2;
            }
            if (Camera.main.orthographicSize <= 20)
            {
                Camera.main.orthographicSize += 0.5f;
            }
            // Recomputes bornPoint from the screen's bottom-left and the ratios from Start,
            // keeping its z, and moves the instance with it.
            Vector3 v = Camera.main.ScreenToWorldPoint(Vector3.zero);
            float orthographicSize = Camera.main.orthographicSize;
            Vector3 p = v - new Vector3(cameraSizeRatioX * orthographicSize, cameraSizeRatioY * orthographicSize);
            p.z = bornPoint.position.z;
            bornPoint.transform.position = p;
            if (bornObject != null)
            {
                bornObject.transform.position = p;
            }
        }
        // Wheel up zooms in: orthographicSize shrinks by 0.5 while at least 1, bottoming out at
        // 0.5, and fieldOfView shrinks by 2 down to 2.
        if (Input.GetAxis("Mouse ScrollWheel") > 0)
        {
            if (Camera.main.fieldOfView > 2)
            {
                Camera.main.fieldOfView -= 2;
            }
            if (Camera.main.orthographicSize >= 1)
            {
                Camera.main.orthographicSize -= 0.5f;
            }
            Vector3 v = Camera.main.ScreenToWorldPoint(Vector3.zero);
            float orthographicSize = Camera.main.orthographicSize;
            Vector3 p = v - new Vector3(cameraSizeRatioX * orthographicSize, cameraSizeRatioY * orthographicSize);
            p.z = bornPoint.position.z;
            bornPoint.transform.position = p;
            if (bornObject != null)
            {
                bornObject.transform.position = p;
            }
        }

    }
    /// <summary>
    /// Only the first matching key in this chain is handled in a frame; Q steps forward, while E
    /// and W both step back.
    /// </summary>
    public void BtnDown()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            RetPlay();
        }
        else if (Input.GetKeyDown(KeyCode.S))
        {
            PausePlay();
        }
        else if (Input.GetKeyDown(KeyCode.Z))
        {
            AddProduct();    
        }
        else if (Input.GetKeyDown(KeyCode.Q))
        {
            NextClick();
        }
        else if (Input.GetKeyDown(KeyCode.E))
        {
            PreClick();
        }
        else if (Input.GetKeyDown(KeyCode.W))
        {
            PreClick();
        }
        else if (Input.GetKeyDown(KeyCode.Tab))
        {
            ChangeColliderType();
        }
        else if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            ChangeBgColor();
        }
        else if (Input.GetKeyDown(KeyCode.Escape))
        {
            ClearAll();
        }
        else if (Input.GetKeyDown(KeyCode.F))
        {
            Clear();
        }
        else if (Input.GetKeyDown(KeyCode.Y))
        {
            ProductExcel();
        }

    }

    /// <summary>
    /// Drags a circle: pressing sets the centre where the mouse ray hits a collider, and holding
    /// redraws the circle through the cursor each frame; with no hit nothing changes.
    /// </summary>
    public void DrawCircle()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                topLeft.transform.position = hit.point;
            }

        }

        if (Input.GetMouseButton(0))
        {
            drawListPoint.Clear();
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                Vector3 p = hit.point;
                Vector3 startPoint = topLeft.transform.position;

                // z is dropped so the radius is measured in the XY plane: centre (0,0) and hit
                // (3,4) give 5.
                p.z = 0;
                startPoint.z = 0;
                radius = Vector3.Distance(startPoint, p);
                p = topLeft.transform.position + Vector3.right * radius;
                drawListPoint.Add(p);
                Quaternion quaternion = topLeft.transform.rotation;
                for (int i = 1; i < pointCount; i++)
                {
                    Quaternion euler = Quaternion.Euler(quaternion.eulerAngles.x,
                    quaternion.eulerAngles.y,
                    quaternion.eulerAngles.z - angle * i);
                    p = topLeft.transform.position + euler * Vector3.right * radius;
                    drawListPoint.Add(p);
                }

                //设置点的个数
                lineRenderer.positionCount = drawListPoint.Count + 1;
                for (int i = 0; i < drawListPoint.Count; i++)
                {
                    lineRenderer.SetPosition(i, drawListPoint[i]);
                }
                //点悬着闭合起来
                if (drawListPoint.Count > 0)
                {
                    lineRenderer.SetPosition(pointCount, drawListPoint[0]);
                }
            }

        }
    }

    /// <summary>
    /// Drags a rectangle: pressing anchors topLeft at the hit point, and holding moves bottomRight
    /// to the cursor and squares the other two corners to it.
    /// </summary>
    public void DrawRecTangle()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                // Seeds the other corners one unit right and down so each has a starting x or y
                // before the drag.
                topLeft.transform.position = hit.point;
                topRight.transform.position = topLeft.transform.position + Vector3.right;
                bottomLeft.transform.position = topLeft.transform.position - Vector3.up;
                bottomRight.transform.position = topLeft.transform.position - Vector3.up + Vector3.right;
            }

        }

        if (Input.GetMouseButton(0))
        {
            drawListPoint.Clear();
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out RaycastHit hit))
            {

                // bottomLeft keeps its x, which is topLeft's, and takes bottomRight's y and z;
                // topRight keeps topLeft's y and takes bottomRight's x. From (0,0) dragged to
                // (3,-2): topRight (3,0), bottomLeft (0,-2).
                bottomRight.transform.position = hit.point;
                Vector3 temp = bottomRight.transform.position;
                temp.x = bottomLeft.transform.position.x;
                bottomLeft.transform.position = temp;
                temp = bottomRight.transform.position;
                temp.y = topRight.transform.position.y;
                topRight.transform.position = temp;

                // Corners are added in drawing order, so the line runs round the rectangle rather
                // than across it.
                drawListPoint.Add(topLeft.transform.position);
                drawListPoint.Add(topRight.transform.position);
                drawListPoint.Add(bottomRight.transform.position);
                drawListPoint.Add(bottomLeft.transform.position);

                //设置点的个数
                lineRenderer.positionCount = drawListPoint.Count + 1;
                for (int i = 0; i < drawListPoint.Count; i++)
                {
                    lineRenderer.SetPosition(i, drawListPoint[i]);
                }
                //点悬着闭合起来
                if (drawListPoint.Count > 0)
                {
                    lineRenderer.SetPosition(drawListPoint.Count, drawListPoint[0]);
                }
            }

        }
    }
}
