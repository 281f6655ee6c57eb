/*
 * Edits a rectangular hit area and its trigger flags on behalf of another operation window. Four
 * plain GameObjects hold the corners: in edit mode ColliderPoint handles let the user move them,
 * and in draw mode a mouse press over the UI sets the top-left while dragging sets the
 * bottom-right, with a LineRenderer tracing the outline. SetOpertionWindow copies the target
 * window's colliderDATA into the toggles, and SureBtn writes the toggles back along with
 * recordData["Collider"], an eight-number offset string from BornColliderStr that ParsePos turns
 * back into corners. Start has to run before any corner method, since it creates the corner
 * objects and handles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ColliderWindow : BaseWindow
{
    public Toggle isAll;

    public Toggle isCollider;

    public Toggle isDistance;

    /// <summary>
    /// Chooses "(Run,)" over "(EventOp,…)" in the trigger strings built from colliderDATA.
    /// </summary>
    public Toggle isRun;//执行

    public Toggle isEvent; //事件触发

    /// <summary>
    /// Saved as colliderDATA.eventStr, which is placed inside the "(EventOp,…)" part.
    /// </summary>
    public InputField eventText;//事件内容

    public Button sureBtn;

    public Button cancleBtn;

    /// <summary>
    /// 矩形碰撞器
    /// </summary>
    public GameObject recColliderObj;

    public Button recClearBtn;

    public Button recEditorBtn;

    public Button recAddBtn;

    public Button recDeleteBtn;

    /// <summary>
    /// 圆形碰撞器
    /// </summary>
    public GameObject circleColliderObj;

    public Button circleEditorBtn;

    public Button circleClearBtn;

    public InputField circleInput;


    /// <summary>
    /// When set, corners are measured from this effect's position instead of the character's; both
    /// CloseBattleWindow and CurveAttackWindow pass null through SelectTargetFlow.
    /// </summary>
    public ShowTemp flowTarget;

    /// <summary>
    /// Plain scene objects created in Start; their positions are the corners read by
    /// BornColliderStr and drawn by DrawRecTangleLine.
    /// </summary>
    private GameObject topLeft;

    private GameObject bottomLeft;

    private GameObject topRight;

    private GameObject bottomRight;

    /// <summary>
    /// Template for the draggable handles; each copy gets one corner object and this window.
    /// </summary>
    public ColliderPoint PointPrefabs;

    private ColliderPoint topLeftPoint;

    private ColliderPoint bottomLeftPoint;

    private ColliderPoint topRightPoint;

    private ColliderPoint bottomRightPoint;

    /// <summary>
    /// True while the handles are shown; it also stops mouse drawing in DrawRecTangle.
    /// </summary>
    public bool isEditor;

    /// <summary>
    /// DrawRecTangle ignores the mouse unless this is set; nothing in this class sets it.
    /// </summary>
    public bool isDraw;

    public GameObject lineBar;

    /// <summary>
    /// Instantiated from lineBar in Start; its points trace the four corners and close back on the
    /// first.
    /// </summary>
    private LineRenderer lineRenderer;

    /// <summary>
    /// Window whose colliderDATA and recordData SureBtn writes; while it is null SureBtn only
    /// resets and closes.
    /// </summary>
    public BaseWindow operationWindow;

    void Start()
    {
        topLeft = new GameObject("topLeft");
        bottomLeft = new GameObject("bottomLeft");
        topRight = new GameObject("topRight");
        bottomRight = new GameObject("bottomRight");
        lineRenderer = Instantiate(lineBar).GetComponent<LineRenderer>();


        // Handles go under the root canvas so they sit on the same plane as the mouse conversion
        // in DrawRecTangle.
        topLeftPoint = Instantiate(PointPrefabs, transform.root);
        bottomLeftPoint = Instantiate(PointPrefabs, transform.root);
        topRightPoint = Instantiate(PointPrefabs, transform.root);
        bottomRightPoint = Instantiate(PointPrefabs, transform.root);


        topLeftPoint.point = topLeft;
        bottomLeftPoint.point = bottomLeft;
        topRightPoint.point = topRight;
        bottomRightPoint.point = bottomRight;

        topLeftPoint.checkWindow = this;
        bottomLeftPoint.checkWindow = this;
        topRightPoint.checkWindow = this;
        bottomRightPoint.checkWindow = this;


        // Handles stay hidden until RecEditorClick turns editing on.
        topLeftPoint.gameObject.SetActive(false);
        bottomLeftPoint.gameObject.SetActive(false);
        topRightPoint.gameObject.SetActive(false);
        bottomRightPoint.gameObject.SetActive(false);
        sureBtn.onClick.AddListener(SureBtn);
        cancleBtn.onClick.AddListener(CancleBtn);

        recEditorBtn.onClick.AddListener(RecEditorClick);
        recClearBtn.onClick.AddListener(RecClearBtn);
    }
    // Update is called once per frame
    void Update()
    {
        // Returns at once unless drawing is on and editing is off.
        DrawRecTangle();
    }

    public override void LoadOperationStr(float playTime, string str)
    {
        // Corners must be placed before the outline is rebuilt from them; base.LoadOperationStr is
        // not called.
        ParsePos(str);
        DrawRecTangleLine();
    }

    public void SetOpertionWindow(BaseWindow baseWindow)
    {
        operationWindow = baseWindow;
        // BaseWindow creates colliderDATA for every window, so the toggles normally take the bound
        // window's stored values.
        if (operationWindow.colliderDATA != null)
        {
            isAll.isOn = operationWindow.colliderDATA.isAll;
            isCollider.isOn = operationWindow.colliderDATA.isCollider;
            isDistance.isOn = operationWindow.colliderDATA.isDistance;
            isRun.isOn = operationWindow.colliderDATA.isRun;
            isEvent.isOn = operationWindow.colliderDATA.isEvent;
            eventText.text = operationWindow.colliderDATA.eventStr;
        }
    }

    public void ParsePos(string str)
    {
        // Expects "(tlx,tly,trx,try,brx,bry,blx,bly)" as offsets from the target, each toward its
        // corner's own side; a negative one puts the corner on the other side.
        string strA = str.Replace('(', ' ').Replace(')', ' ').Trim();
        string[] strArray = strA.Split(',');
        // Without a followed effect the area is placed around the character, as BornColliderStr
        // measures it.
        Vector3 tarPos = flowTarget != null ? flowTarget.transform.position : skillEditor.Edtior_Battle.gameObject.transform.position;
        Vector3 vector3_TLPos = Vector3.zero;
        Vector3 vector3_TRPos = Vector3.zero;
        Vector3 vector3_BRPos = Vector3.zero;
        Vector3 vector3_BLPos = Vector3.zero;
        // With fewer than eight values every corner goes to the world origin. E.g. target (2,1)
        // and all values 1 give TL (1,2), TR (3,2), BR (3,0), BL (1,0); z is always 0.
        if (strArray.Length >= 8)
        {
            float tlxP = TryGetValue(strArray[0]);
            float tlyP = TryGetValue(strArray[1]);
            vector3_TLPos.x = tarPos.x - tlxP;
            vector3_TLPos.y = tarPos.y + tlyP;

            float trxP = TryGetValue(strArray[2]);
            float tryP = TryGetValue(strArray[3]);
            vector3_TRPos.x = tarPos.x + trxP;
            vector3_TRPos.y = tarPos.y + tryP;

            float brxP = TryGetValue(strArray[4]);
            float bryP = TryGetValue(strArray[5]);
            vector3_BRPos.x = tarPos.x + brxP;
            vector3_BRPos.y = tarPos.y - bryP;

            float blxP = TryGetValue(strArray[6]);
            float blyP = TryGetValue(strArray[7]);
            vector3_BLPos.x = tarPos.x - blxP;
            vector3_BLPos.y = tarPos.y - blyP;
        }

        topLeft.transform.position = vector3_TLPos;
        topRight.transform.position = vector3_TRPos;
        bottomLeft.transform.position = vector3_BLPos;
        bottomRight.transform.position = vector3_BRPos;
    }

    /// <summary>
    /// Unparsable text yields 0, which puts that coordinate on the target's own axis.
    /// </summary>
    public float TryGetValue(string values)
    {
        float v = 0;
        float.TryParse(values, out v);
        return v;
    }

    /// <summary>
    /// 创建矩形碰撞器
    /// </summary>
    public void RecEditorClick()
    {
        // Each press flips edit mode, shows or hides the four handles and swaps the button label
        // between its two texts.
        isEditor = !isEditor;

        Text textComp = recEditorBtn.GetComponentInChildren<Text>();
        if (isEditor)
        {
            topLeftPoint.SetActive(true);
            bottomLeftPoint.SetActive(true);
            topRightPoint.SetActive(true);
            bottomRightPoint.SetActive(true);
            textComp.text = "取消";
        }
        else
        {
            topLeftPoint.SetActive(false);
            bottomLeftPoint.SetActive(false);
            topRightPoint.SetActive(false);
            bottomRightPoint.SetActive(false);
            textComp.text = "编辑";
        }
    }

    /// <summary>
    /// Resets the toggles, event text and outline, but leaves the corner objects where they are.
    /// </summary>
    public void RecClearBtn()
    {
        drawListPoint.Clear();
        isAll.isOn = false;
        isCollider.isOn = false;
        isDistance.isOn = false;
        isRun.isOn = false;
        isEvent.isOn = false;
        eventText.text = string.Empty;
        lineRenderer.positionCount = 0;
        if (isEditor)
        {
            // Leaves edit mode through the same toggle, so the handles are hidden and the label
            // restored.
            RecEditorClick();
        }
    }

    public void CirCleEditorClick()
    {
        return;
    }

    public void CirCleClear()
    {
        return;
    }

    /// <summary>
    /// Reset before hiding, so the next opening starts from cleared toggles until SetOpertionWindow
    /// fills them.
    /// </summary>
    public void CancleBtn()
    {
        RecClearBtn();
        this.gameObject.SetActive(false);
    }

    public void SureBtn()
    {
        string str = BornColliderStr();
        //创建碰撞操作符
        if (operationWindow != null)
        {
            if (!operationWindow.recordData.ContainsKey("Collider"))
            {
                operationWindow.recordData.Add("Collider", str);
            }
            else
            {
                operationWindow.recordData["Collider"] = str;
            }

            //碰撞触发数据
            ColliderDATA colliderDATA = operationWindow.colliderDATA;
            colliderDATA.isAll = isAll.isOn;
            colliderDATA.isCollider = isCollider.isOn;
            colliderDATA.isDistance = isDistance.isOn;
            colliderDATA.isRun = isRun.isOn;
            colliderDATA.isEvent = isEvent.isOn;
            colliderDATA.eventStr = eventText.text;
        }

        // Runs only after the toggles are copied out, since it clears them.
        CancleBtn();
    }

    public void SelectTargetFlow(ShowTemp showTemp)
    {
        flowTarget = showTemp;
    }

    /// <summary>
    /// 计算中心
    /// </summary>
    /// <returns></returns>
    public Vector3 CalcuCenter()
    {
        float x = (topLeft.transform.position.x + bottomLeft.transform.position.x + topRight.transform.position.x +
                   bottomRight.transform.position.x) / 4;
        float y = (topLeft.transform.position.y + bottomLeft.transform.position.y + topRight.transform.position.y +
                   bottomRight.transform.position.y) / 4;
        return new Vector3(x, y, 0);
    }

    /// <summary>
    /// 生成碰撞操作符
    /// </summary>
    public string BornColliderStr()
    {
        Vector3 centerPos = CalcuCenter();
        if (flowTarget != null)
        {
            centerPos = flowTarget.gameObject.transform.position;
        }
        else
        {
            centerPos = skillEditor.Edtior_Battle.gameObject.transform.position;
        }


        Vector3 topLPos = topLeft.transform.position;
        Vector3 topRPos = topRight.transform.position;
        Vector3 bottomRPos = bottomRight.transform.position;
        Vector3 bottomLPos = bottomLeft.transform.position;

        // Each offset is measured toward its corner's own side, the sign ParsePos applies, so a
        // corner on the other side of the center saves negative and reloads where it was.
        float tlFx = centerPos.x - topLPos.x;
        float tlFy = topLPos.y - centerPos.y;

        float trFx = topRPos.x - centerPos.x;
        float trFy = topRPos.y - centerPos.y;

        float brFx = bottomRPos.x - centerPos.x;
        float brFy = centerPos.y - bottomRPos.y;

        float blFx = centerPos.x - bottomLPos.x;
        float blFy = centerPos.y - bottomLPos.y;

        // E.g. center (2,1) with TL (1,2), TR (3,2), BR (3,0), BL (1,0) gives "(1,1,1,1,1,1,1,1)",
        // the inverse of the ParsePos example.
        string str = string.Format("({0},{1},{2},{3},{4},{5},{6},{7})", tlFx, tlFy, trFx, trFy, brFx, brFy, blFx, blFy);
        return str;
    }

    /// <summary>
    /// 创建矩形碰撞器
    /// </summary>
    public void DrawRecTangle()
    {
        if (isEditor)
            return;
        if (!isDraw)
            return;
        Vector3 mousePos;
        // A press over any UI object starts a new one-unit square with its top-left at the press
        // point.
        if (Input.GetMouseButtonDown(0) && EventSystem.current.IsPointerOverGameObject())
        {
            // Converts the screen point onto the plane of the root RectTransform through
            // Camera.main; if that fails the corners stay put.
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.root.GetComponent<RectTransform>(),
                Input.mousePosition, Camera.main, out mousePos))
            {
                topLeft.transform.position = mousePos;
                topRight.transform.position = topLeft.transform.position + Vector3.right;
                bottomLeft.transform.position = topLeft.transform.position - Vector3.up;
                bottomRight.transform.position =
                    topLeft.transform.position - Vector3.up + Vector3.right;
            }
        }


        // While held, including the press frame, the bottom-right follows the mouse; e.g. TL (0,0)
        // dragged to (3,-2) sets BL to (0,-2) and TR to (3,0).
        if (Input.GetMouseButton(0))
        {
            drawListPoint.Clear();
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.root.GetComponent<RectTransform>(),
                Input.mousePosition, Camera.main, out mousePos))
            {
                bottomRight.transform.position = mousePos;
                Vector3 pos = bottomRight.transform.position;
                // Bottom-left keeps its own x and takes the new bottom y.
                pos.x = bottomLeft.transform.position.x;
                bottomLeft.transform.position = pos;

                pos = bottomRight.transform.position;
                // Top-right takes the new right x and keeps the top y.
                pos.y = topRight.transform.position.y;
                topRight.transform.position = pos;

                DrawRecTangleLine();
            }
        }
    }

    /// <summary>
    /// Corners in outline order: TL, TR, BR, BL.
    /// </summary>
    private List<Vector3> drawListPoint = new List<Vector3>();

    public void DrawRecTangleLine()
    {
        drawListPoint.Clear();
        drawListPoint.Add(topLeft.transform.position);
        drawListPoint.Add(topRight.transform.position);
        drawListPoint.Add(bottomRight.transform.position);
        drawListPoint.Add(bottomLeft.transform.position);

        // One extra point closes the loop back on the top-left, so four corners give five
        // positions.
        lineRenderer.positionCount = drawListPoint.Count + 1;
        for (int i = 0; i < drawListPoint.Count; i++)
        {
            lineRenderer.SetPosition(i, drawListPoint[i]);
        }

        if (drawListPoint.Count > 0)
        {
            lineRenderer.SetPosition(drawListPoint.Count, drawListPoint[0]);
        }
    }
}
