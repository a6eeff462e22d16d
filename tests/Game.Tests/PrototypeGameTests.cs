/*
 * Tests four prototype script actions by spawning scene objects, running nodes through one
 * ScriptExecutor and advancing frames with EngineHost. Run feeds inputs as name/value pairs and
 * then executes the node. Bandaid adds the Action input, so each call drives one step of the
 * bandaid flow. The constructor's camera lets Screen turn world points into the pixel positions
 * that input-driven nodes read. Inside a test, later steps depend on state left by earlier ones:
 * the placed wounds, the shared PrototypeGetSphere instance and the DetectiveData marks.
 */
using System.Linq;
using CalmScript;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PrototypeGameTests : EngineTest
    {
        /// <summary>
        /// xUnit builds a new test-class instance for every test, so each test gets its own
        /// executor and scene objects.
        /// </summary>
        private readonly ScriptExecutor executor;

        public PrototypeGameTests()
        {
            // An orthographic main camera at the origin looking along +Z: screen pixel (960 + 100x, 540 + 100y) looks at (x, y).
            Spawn<Camera>("Main Camera", c => { c.tag = "MainCamera"; c.orthographic = true; c.orthographicSize = 5.4f; });
            // The camera is spawned before the executor, so it already exists when any node first
            // converts screen input.
            executor = Spawn<ScriptExecutor>("Graph");
        }

        /// <summary>
        /// Inverts the camera mapping and drops z, because an orthographic view ignores depth. For
        /// example, (-3, 0.45, 9) maps to pixel (660, 585, 0).
        /// </summary>
        private static Vector3 Screen(Vector3 world) { return new Vector3(960 + 100 * world.x, 540 + 100 * world.y, 0); }

        /// <summary>
        /// The inputs must alternate name and value. The same node is returned so callers can read
        /// its outputs or IsDone after Execute.
        /// </summary>
        private T Run<T>(T node, params object[] inputs) where T : ScriptAction
        {
            // Even indexes hold input names and odd indexes hold their values. For example,
            // ("Wounds", 3) sets Wounds to 3.
            for (int i = 0; i < inputs.Length; i += 2) { node.SetInput((string)inputs[i], inputs[i + 1]); }
            executor.Execute(node);
            return node;
        }

        private PrototypeBandaidData Bandaid(PrototypeBandaidData.Action action, params object[] inputs)
        {
            // Each call builds a new node, so Bandaid(Reset, "Wounds", 3) runs with Action=Reset
            // and Wounds=3. Progress that carries across calls is held in the scene, not in any
            // one node.
            return Run(new PrototypeBandaidData(), new object[] { "Action", action }.Concat(inputs).ToArray());
        }

        [Fact]
        public void BandaidResetPlacesWoundsAndPlastersOverThemCoverThem()
        {
            // Only Arm gets the "Arm" tag. The part names are reused below to work out the
            // expected Audio ID.
            string[] parts = { "Head", "Spine", "Arm" };
            GameObject[] anchors = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                GameObject part = GameObject.CreatePrimitive(PrimitiveType.Cube);
                part.name = parts[i];
                part.tag = parts[i] == "Arm" ? "Arm" : "Untagged";
                // The parts sit at x = -3, 0 and 3, all at z 10.
                part.transform.position = new Vector3(3 * i - 3, 0, 10);
                anchors[i] = new GameObject("Anchor");
                anchors[i].transform.parent = part.transform;
                // Each anchor sits 0.7 toward the camera from its unit cube. The Head anchor, for
                // example, ends up at (-3, 0, 9.3).
                anchors[i].transform.localPosition = new Vector3(0, 0, -0.7f);
            }
            PrototypeBandaidWounds wounds = Spawn<PrototypeBandaidWounds>("Patient", w =>
            {
                w.woundMesh = new Mesh();
                w.bandAidMesh = new Mesh();
                w.woundMaterial = new Material(Shader.Find("Wound"));
                w.bandAidMaterial = new Material(Shader.Find("Plaster"));
                // The three anchors are the only sites a wound can be placed on.
                w.wound = anchors;
            });
            // Lets the spawned component run a frame before the Reset node uses it.
            EngineHost.Frame();

            // Sorting by id keeps placed[i] in a fixed order for the covering loop below.
            Assert.True(Bandaid(PrototypeBandaidData.Action.Reset, "Wounds", 3).IsDone);
            PrototypeWoundData[] placed = Object.FindObjectsOfType<PrototypeWoundData>().OrderBy(w => w.id).ToArray();
            Assert.Equal(3, placed.Length);
            // Three distinct parents means no anchor got two wounds.
            Assert.Equal(3, placed.Select(w => w.transform.parent).Distinct().Count());
            Assert.All(placed, w => Assert.Contains(w.transform.parent.gameObject, anchors));

            // A plaster dropped on skin is taken back; one held over a wound covers it on release.
            Bandaid(PrototypeBandaidData.Action.InputHoldScreen, "Input Position", Screen(new Vector3(-3, 0.45f, 9)));
            // This first release was off every wound, so it must not count as a cover. The first
            // Listen below still reports 2 remaining, which shows the count started at 3.
            Bandaid(PrototypeBandaidData.Action.InputUp);
            for (int i = 0; i < 3; i++)
            {
                Bandaid(PrototypeBandaidData.Action.InputHoldScreen, "Input Position", Screen(placed[i].transform.position));
                Bandaid(PrototypeBandaidData.Action.InputUp);
                // Releasing over a wound hides that wound's renderer at once.
                Assert.False(placed[i].GetComponent<MeshRenderer>().enabled);
                PrototypeBandaidData listen = Bandaid(PrototypeBandaidData.Action.Listen);
                // The Audio ID is the index of the covered part. The code walks wound → anchor →
                // part, so a wound on the Spine anchor gives 1.
                Assert.Equal(System.Array.IndexOf(parts, placed[i].transform.parent.parent.name), listen.GetOutput("Audio ID"));
                Assert.Equal(i == 2, listen.GetOutput("isDone"));
                // Remaining falls from 2 to 1; on the third cover isDone turns true instead.
                if (i < 2) { Assert.Equal(2 - i, listen.GetOutput("Remaining")); }
            }
            PrototypeBandaidData again = Bandaid(PrototypeBandaidData.Action.Listen);
            Assert.Equal(false, again.GetOutput("isDone"));
            // A further Listen after completion reports isDone false and Audio ID -1, so
            // completion is signalled only once.
            Assert.Equal(-1, again.GetOutput("Audio ID"));

            // Asking for 4 wounds when there are only 3 anchors throws.
            Assert.Throws<System.Exception>(() => Bandaid(PrototypeBandaidData.Action.Reset, "Wounds", 4));
        }

        [Fact]
        public void GetSphereFitsTheStrokeOnRelease()
        {
            // The node is started before the button goes down, so it sees the whole stroke.
            PrototypeGetSphereNode node = Run(new PrototypeGetSphereNode());
            Input.SetKey(KeyCode.Mouse0, true);
            foreach (Vector3 p in new[] { new Vector3(-2, -1, 0), new Vector3(2, -1, 0), new Vector3(2, 1, 0), new Vector3(-2, 1, 0) })
            {
                Input.mousePosition = Screen(p);
                // Three frames at each corner give the node time to sample every point of the 4 by
                // 2 rectangle.
                EngineHost.Frames(3);
            }
            Assert.False(node.IsDone);
            Input.SetKey(KeyCode.Mouse0, false);
            EngineHost.Frames(2);
            // The node finishes only after release, within two frames.
            Assert.True(node.IsDone);
            Assert.True(Vector3.Distance(new Vector3(0, 0, -5), (Vector3)node.GetOutput("Position")) < 1e-4f);
            // The Scale x and y match the stroke's 4 by 2 extent. Max Radius 2 is half of the
            // larger side, 4.
            Assert.True(Vector3.Distance(new Vector3(4, 2, 2), (Vector3)node.GetOutput("Scale")) < 1e-4f);
            Assert.Equal(2f, (float)node.GetOutput("Max Radius"), 4);

            // Uniform: the same stroke gives a mean-sized sphere on the same centre.
            PrototypeGetSphere.me.isUniform = true;
            node = Run(new PrototypeGetSphereNode());
            Input.SetKey(KeyCode.Mouse0, true);
            // Two opposite corners give the same 4 by 2 box. The mean of 4 and 2 is 3, hence (3,
            // 3, 3).
            foreach (Vector3 p in new[] { new Vector3(-2, -1, 0), new Vector3(2, 1, 0) })
            {
                Input.mousePosition = Screen(p);
                EngineHost.Frames(3);
            }
            Input.SetKey(KeyCode.Mouse0, false);
            EngineHost.Frames(2);
            Assert.True(Vector3.Distance(new Vector3(0, 0, -5), (Vector3)node.GetOutput("Position")) < 1e-4f);
            Assert.True(Vector3.Distance(new Vector3(3, 3, 3), (Vector3)node.GetOutput("Scale")) < 1e-4f);
        }

        [Fact]
        public void DetectiveMarksRevealInOrderAndTheGoalFollowsTheLast()
        {
            GameObject goal = new GameObject("Goal");
            DetectiveData data = Spawn<DetectiveData>("Detective", d =>
            {
                d.goalObjects = new[] { goal };
                d.randomMaxTrail = 1;
                d.markAmount = new[] { 3 };
                d.markMaterial = new[] { new Material(Shader.Find("Mark")) };
                // The three marks sit at x 5, 7 and 9, each facing back toward the camera with up
                // as its direction.
                for (int i = 0; i < 3; i++) { d.markPosition[i] = new Vector3(5 + 2 * i, 0, 0); d.markNormal[i] = Vector3.back; d.markDirection[i] = Vector3.up; }
            });
            EngineHost.Frame();
            DetecticeChild[] marks = Enumerable.Range(0, 3).Select(i => data.markObject[i].GetComponent<DetecticeChild>()).ToArray();
            // At start only the first mark is seen.
            Assert.Equal(new[] { true, false, false }, marks.Select(m => m.isSeen));

            DetectiveNode node = Run(new DetectiveNode(), "Position", new Vector3(7, 0, 0), "IsHeld", true);
            // Holding on the second mark does not reach the goal at once and returns -1.
            Assert.Equal(-1, node.GetOutput("goalReached"));
            EngineHost.Frames(60);
            // After 60 frames of holding, the second mark becomes seen but the third does not.
            Assert.Equal(new[] { true, true, false }, marks.Select(m => m.isSeen));
            Assert.Equal(0f, marks[1].rend.material.GetFloat("_Alpha"));
            Assert.Equal(1f, marks[2].rend.material.GetFloat("_Alpha"));
            Assert.False(goal.activeSelf);

            // x 8.5 lies between the second mark (7) and the third (9), nearer the last one.
            Run(new DetectiveNode(), "Position", new Vector3(8.5f, 0, 0), "IsHeld", true);
            Assert.True(EngineHost.RunUntil(() => goal.activeSelf, 40));
            // Releasing at the same spot now returns 0 instead of -1.
            Assert.Equal(0, Run(new DetectiveNode(), "Position", new Vector3(8.5f, 0, 0), "IsHeld", false).GetOutput("goalReached"));
        }

        [Fact]
        public void BoardCoordinateGivesItsRectangleAndRay()
        {
            GameObject board = new GameObject("Board");
            // Keeping the board inactive stops Unity from calling Awake on the added components
            // before their private fields are set by reflection.
            board.SetActive(false);
            InputCoordinates config = board.AddComponent<InputCoordinates>();
            // The two areas sit side by side: x 0–100 and x 100–200, both with y 0–50.
            EngineHost.SetField(config, "inputCoordinateAreas", new[]
            {
                new InputCoordinates.InputCoordinateRect { startX = 0, endX = 100, startY = 0, endY = 50 },
                new InputCoordinates.InputCoordinateRect { startX = 100, endX = 200, startY = 0, endY = 50 },
            });
            // Before activation, the lookup for a point in the first area returns the unit rect,
            // not that area's bounds.
            Assert.Equal(new Rect(0, 0, 1, 1), config.GetRectForPoint(new Vector2(25, 10)));
            CoordinateInputController controller = board.AddComponent<CoordinateInputController>();
            // The corners span a 4 by 2 plane at z 10, with its bottom-left at (0, 0, 10), seen
            // from a ray origin at (0, 0, 0).
            foreach (var corner in new[] { ("rayOrigin", Vector3.zero), ("topLeft", new Vector3(0, 2, 10)), ("bottomLeft", new Vector3(0, 0, 10)), ("bottomRight", new Vector3(4, 0, 10)) })
            {
                EngineHost.SetField(controller, corner.Item1, new GameObject(corner.Item1) { transform = { position = corner.Item2 } }.transform);
            }
            board.SetActive(true);
            EngineHost.Frame();

            Assert.True(controller.ContainsInputCoordinates(new Vector2(25, 10)));
            // x 250 is past the last area's endX of 200.
            Assert.False(controller.ContainsInputCoordinates(new Vector2(250, 10)));
            Ray ray = controller.CoordinateInputToRay(new Vector2(25, 10));
            // The point (25, 10) lies at 0.25 across and 0.2 up its 100 by 50 area. On the plane
            // that is (0.25·4, 0.2·2, 10) = (1, 0.4, 10), and the ray runs from the origin toward
            // it.
            Assert.True(Vector3.Distance(new Vector3(1, 0.4f, 10).normalized, ray.direction) < 1e-5f);

            InputCoordinateNodes node = Run(new InputCoordinateNodes(), "coordinateConfiguration", config, "inputCoordinates", new Vector2(150, 10));
            // The output rect uses width endX − startX, so the second area gives (100, 0, 100,
            // 50).
            Assert.Equal(new Rect(100, 0, 100, 50), node.GetOutput("outputRectangle"));
            // Without inputCoordinates the node stays unfinished and logs an error instead of
            // throwing.
            Assert.False(Run(new InputCoordinateNodes(), "coordinateConfiguration", config).IsDone);
            Assert.Contains("Error: InputCoordinateNodes: no input coordinates set", Log);
        }
    }
}
