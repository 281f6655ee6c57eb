/*
 * Drives the collider editor scene through the host's scripted input lines, one job per test. It
 * checks the effect list, the shown instance, drawn and stored areas, clearing, particle control,
 * background colour, export and zoom. Each test starts its own scene with Scene.Start. The static
 * properties look up the editor, its list bars and the name label again on every read, so they
 * always see the scene started last. While the camera's orthographic size is 5, a screen point
 * maps to a world point at 108 pixels a unit from (960, 540).
 */
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test a job of the collider editor, acting through the example host as a user would.
public class ColliderEditorJobTests
{
    private static ColliderEditorUI Editor
    {
        get { return Scene.Get<ColliderEditorUI>("Canvas"); }
    }

    /// <summary>
    /// Bars come in hierarchy order, which EffectsAreListedShownAndSteppedThrough expects to match
    /// the order of effectObjects.
    /// </summary>
    private static ColliderUIData[] Bars
    {
        get { return Editor.content.GetComponentsInChildren<ColliderUIData>(); }
    }

    private static string Shown
    {
        get { return Scene.Get<Text>("instanceName").text; }
    }

    /// <summary>
    /// Wraps the index into 0 to 4 for the five effects, so Effect(-1) is (-1 + 5) % 5 = 4, the
    /// last one; "(Clone)" is the suffix Unity gives an instantiated copy's name.
    /// </summary>
    private static string Effect(int index)
    {
        return Editor.effectObjects[(index + 5) % 5].name + "(Clone)";
    }

    // A rectangle dragged from screen (1100, 700) to (1400, 400) on the backdrop.
    private const string Rectangle = "mouse 1100 700\nbutton 0 down\nmouse 1400 400\nbutton 0 up";

    [Fact]
    public void EffectsAreListedShownAndSteppedThrough()
    {
        Host host = Scene.Start("collider-editor");
        // The editor holds exactly these five effects, in any order, so the modulus of 5 in Effect
        // covers them all.
        Assert.Equal(Editor.effectObjects.Select(e => e.name).OrderBy(n => n), new[] { "blade", "ColliderPoint", "fire", "hit", "Line" }.OrderBy(n => n));
        Assert.Equal(Editor.effectObjects.Select(e => e.name), Bars.Select(b => b.transform.Find("Text").GetComponent<Text>().text));
        Assert.Equal(Effect(0), Shown);
        // The first effect is instantiated at the born point as soon as the scene starts.
        Assert.Equal(Editor.bornPoint.position, EngineLoop.rootObjects.Single(go => go.name == Effect(0)).transform.position);
        // The button and Q each step forward one, from index 0 to 2.
        host.Act("click nextBtn\nkey Q");
        Assert.Equal(Effect(2), Shown);
        // From index 2 these three keys leave index 4, the last effect, shown.
        host.Act("key E\nkey W\nkey W");
        Assert.Equal(Effect(-1), Shown);
        // Q and preBtn cancel each other out.
        host.Act("key Q\nclick preBtn");
        Assert.Equal(Effect(-1), Shown);
        // Bars are numbered from 1, so #3 shows index 2 and the next button moves on to 3.
        host.Act("click listBar(Clone)#3\nclick nextBtn");
        Assert.Equal(Effect(3), Shown);
        // Stepping replaces the shown instance, so only one effect clone stays at the root besides
        // the outline object prefabs(Clone).
        Assert.Single(EngineLoop.rootObjects, go => go.name.EndsWith("(Clone)") && go.name != "prefabs(Clone)");
    }

    [Fact]
    public void RectangleAndCircleAreDrawnAndStored()
    {
        Host host = Scene.Start("collider-editor");
        host.Act(Rectangle + "\nkey Z");
        ColliderUIData first = Bars[0];
        // Press (1100, 700) is world (1.296, 1.481) and release (1400, 400) is (4.074, -1.296).
        // With the instance at (2, 1): x1 = 2 - 1.296 = 0.704, y1 = 1.481 - 1 = 0.481, x2 = 4.074
        // - 2 = 2.074 and y3 = 1 - (-1.296) = 2.296. y2, x3, x4 and y4 repeat y1, x2, x1 and y3.
        Assert.Equal(new[] { 0.704f, 0.481f, 2.074f, 0.481f, 2.074f, 2.296f, 0.704f, 2.296f }, new[] { first.x1, first.y1, first.x2, first.y2, first.x3, first.y3, first.x4, first.y4 }, new FloatComparer());
        // A stored entry's label turns red.
        Assert.Equal(Color.red, first.transform.Find("Text").GetComponent<Text>().color);
        // Tab switches to circle drawing, here on the second effect, and addProdcut stores the
        // circle as Z stored the rectangle.
        host.Act("key Tab\nclick nextBtn\nmouse 1180 650\nbutton 0 down\nmouse 1300 650\nbutton 0 up\nclick addProdcut");
        // The circle outline is drawn with 11 points.
        Assert.Equal(11, Scene.Get<LineRenderer>("prefabs(Clone)").positionCount);
        Assert.Equal(ColliderTypeStr.Circle, Bars[1].colliderType);
        // The horizontal drag spans 1300 - 1180 = 120 pixels, and 120 / 108 = 1.111 units; that
        // length lands in y4.
        Assert.Equal(1.111f, Bars[1].y4, 3);
    }

    [Fact]
    public void ClearEmptiesOneEntryAndEscapeAll()
    {
        Host host = Scene.Start("collider-editor");
        // Entries 0 and 1 each get a rectangle, then F clears only the shown entry, 1.
        host.Act(Rectangle + "\nkey Z\nclick nextBtn\n" + Rectangle + "\nkey Z\nkey F");
        Assert.Equal(0f, Bars[1].x1);
        Assert.Equal(Color.black, Bars[1].transform.Find("Text").GetComponent<Text>().color);
        // Clearing the shown entry also empties its outline.
        Assert.Equal(0, Scene.Get<LineRenderer>("prefabs(Clone)").positionCount);
        Assert.NotEqual(0f, Bars[0].x1);
        // Escape resets the other entry as well, label colour included.
        host.Run("key Escape");
        Assert.Equal(0f, Bars[0].x1);
        Assert.Equal(Color.black, Bars[0].transform.Find("Text").GetComponent<Text>().color);
    }

    [Fact]
    public void ParticlesAreReplayedAndPaused()
    {
        Host host = Scene.Start("collider-editor");
        // Bars are numbered from 1, hence the + 1 on the effect's index.
        host.Run("click listBar(Clone)#" + (Editor.effectObjects.FindIndex(e => e.name == "fire") + 1));
        ParticleSystem particles = EngineLoop.rootObjects.Single(go => go.name == "fire(Clone)").GetComponent<ParticleSystem>();
        // S stops the shown particle system, A restarts it, and pausePlay stops it again.
        host.Run("key S");
        Assert.False(particles.isPlaying);
        host.Run("key A");
        Assert.True(particles.isPlaying);
        host.Run("click pausePlay");
        Assert.False(particles.isPlaying);
    }

    [Fact]
    public void ShiftSwapsTheBackgroundColour()
    {
        Host host = Scene.Start("collider-editor");
        // Shift swaps black and white between the backdrop and the outline; the button swaps them
        // back.
        host.Run("key LeftShift");
        Assert.Equal(Color.black, Scene.Get<Image>("bgImage").color);
        Assert.Equal(Color.white, Scene.Get<LineRenderer>("prefabs(Clone)").startColor);
        host.Run("click changeBgColor");
        Assert.Equal(Color.white, Scene.Get<Image>("bgImage").color);
        Assert.Equal(Color.black, Scene.Get<LineRenderer>("prefabs(Clone)").endColor);
    }

    [Fact]
    public void ExportWritesTheEntriesAsGb2312TabSeparatedText()
    {
        Host host = Scene.Start("collider-editor");
        host.Act(Rectangle + "\nkey Z\nkey Y");
        // Y is expected to leave exactly one .xls file in persistentDataPath.
        string file = Directory.GetFiles(Application.persistentDataPath, "*.xls").Single();
        Assert.Equal("生成路径：" + file, Scene.Get<Text>("tip").text);
        // The bytes are decoded as GB2312; rows are split on \n, a trailing \r is trimmed and
        // blank rows are dropped.
        string[] rows = Encoding.GetEncoding("GB2312").GetString(File.ReadAllBytes(file)).Split('\n').Select(r => r.TrimEnd('\r')).Where(r => r != string.Empty).ToArray();
        // A header row plus one row for each of the five effects.
        Assert.Equal(6, rows.Length);
        Assert.StartsWith("名称\t碰撞类型\t左上角X偏移\t", rows[0]);
        // Values are written with three decimals, and the row ends with a tab.
        Assert.Equal(Editor.effectObjects[0].name + "\tRectancle\t0.704\t0.481\t2.074\t0.481\t2.074\t2.296\t0.704\t2.296\t", rows[1]);
        // An entry never stored still gets a row, with type Rectancle and every offset zero.
        Assert.Equal(Editor.effectObjects[1].name + "\tRectancle\t0.000\t0.000\t0.000\t0.000\t0.000\t0.000\t0.000\t0.000\t", rows[2]);
    }

    [Fact]
    public void WheelZoomsAndTheBornPointFollows()
    {
        Host host = Scene.Start("collider-editor");
        // One wheel step changes the orthographic size by 0.5, and a negative step grows it: 5
        // becomes 5.5.
        host.Run("wheel -1");
        Assert.Equal(5.5f, Camera.main.orthographicSize);
        // The born point scales with the size from (2, 1) at size 5: 2 * 5.5 / 5 = 2.2 and 1 * 5.5
        // / 5 = 1.1.
        Assert.Equal(new Vector3(2.2f, 1.1f, 0), Editor.bornPoint.position, new VectorComparer());
        host.Act("wheel 1\nwheel 1");
        Assert.Equal(4.5f, Camera.main.orthographicSize);
        // After two positive steps the size is 4.5, and the shown instance has moved with the born
        // point to (1.8, 0.9).
        Assert.Equal(new Vector3(1.8f, 0.9f, 0), EngineLoop.rootObjects.Single(go => go.name == Shown).transform.position, new VectorComparer());
    }
}
