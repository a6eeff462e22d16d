/*
 * Tests for visual and helper components: the page-curl book driven by a hotspot or a teaser, a
 * canvas mesh renderer, the triangulator, fur shells and clothing, the download queue, the ripple
 * pool, and several small prototype behaviours. Helpers build inactive UI objects, a four-page
 * book, a two-bone quad and 2x2 colour maps whose pixels line up with the quad's UVs. Tests feed
 * simulated touch, mouse and key input, advance frames, and read or write private fields through
 * EngineHost reflection.
 */
using System.Linq;
using CalmScript;
using HardCore.Unity;
using PageCurl;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class EffectsTests : EngineTest
    {
        /// <summary>
        /// The object is created inactive, so components added to it do not wake until the test has
        /// configured them and activates the object.
        /// </summary>
        private static GameObject Ui(string name, Vector3 position, Vector2 size)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            RectTransform rt = (RectTransform)go.transform;
            rt.position = position;
            rt.sizeDelta = size;
            return go;
        }

        /// <summary>
        /// Four 2x2 textures act as pages, and four RawImage children fill the page slots; the book
        /// is returned inactive.
        /// </summary>
        private static Book MakeBook()
        {
            Book book = Ui("Book", new Vector3(960, 540, 0), new Vector2(800, 600)).AddComponent<Book>();
            book.bookPages = Enumerable.Range(0, 4).Select(i => (Texture)new Texture2D(2, 2)).ToArray();
            RawImage[] g = new[] { "Left", "LeftNext", "Right", "RightNext" }.Select(n => Spawn<RawImage>(n, null, book.transform)).ToArray();
            book.Left = g[0]; book.LeftNext = g[1]; book.Right = g[2]; book.RightNext = g[3];
            return book;
        }

        [Fact]
        public void HotspotDragPastThresholdDragsThePageAndReleaseTurnsIt()
        {
            Spawn<EventSystem>("EventSystem");
            Book book = MakeBook();
            book.gameObject.SetActive(true);
            // The hotspot spans x 1160 to 1360 and y 240 to 440, so the touch at (1200, 300)
            // starts inside it.
            GameObject spot = Ui("Hotspot", new Vector3(1260, 340, 0), new Vector2(200, 200));
            BookPageCurlHotspot hotspot = spot.AddComponent<BookPageCurlHotspot>();
            hotspot.BeginDrag = new UnityEvent();
            hotspot.EndDrag = new UnityEvent();
            hotspot.BeginDrag.AddPersistentListener(book, "DragRightPageToPointer");
            hotspot.EndDrag.AddPersistentListener(book, "ReleasePage");
            spot.SetActive(true);

            // A touch is what marks the press; clearing the touches later is the release, while
            // mousePosition supplies the pointer.
            Input.SetTouches(new Touch { position = new Vector2(1200, 300) });
            Input.mousePosition = new Vector3(1200, 300);
            EngineHost.Frame();
            Input.mousePosition = new Vector3(1150, 300);
            // Moving the pointer 50 pixels must pass the drag threshold; the book then conducts
            // its own drag, and the right page slot shows the first page.
            EngineHost.Frame();
            Assert.True(book.IsPageDragging);
            Assert.Same(book, book.Conductor);
            Assert.Same(book.bookPages[0], book.Right.texture);
            Input.mousePosition = new Vector3(700, 300);
            EngineHost.Frame();
            // The corner is the pointer relative to the book's centre: 700 - 960 = -260 and 300 -
            // 540 = -240.
            Assert.Equal(new Vector3(-260, -240, 0), (Vector3)EngineHost.GetField(book, "corner"));

            Input.SetTouches();
            EngineHost.Frame();
            Assert.False(book.IsPageDragging);
            // After release the page keeps animating while IsActive stays true. When it ends, the
            // page has turned to index 2, the conductor is cleared and the right slot's texture is
            // removed.
            Assert.True(book.IsActive);
            Assert.True(EngineHost.RunUntil(() => !book.IsActive, 60));
            Assert.Equal(2, book.currentPage);
            Assert.Null(book.Conductor);
            Assert.Null(book.Right.texture);
        }

        [Fact]
        public void TeaserDragsTheCornerAfterIdleTimeAndReleasesIt()
        {
            Book book = MakeBook();
            Teaser teaser = book.gameObject.AddComponent<Teaser>();
            book.gameObject.SetActive(true);

            // With no input the teaser takes over the drag only after more than five seconds, and
            // turns off the right page's raycast target while it drags.
            Assert.True(EngineHost.RunUntil(() => book.IsPageDragging, 400));
            Assert.True(Time.time > 5f);
            Assert.Same(teaser, book.Conductor);
            Assert.False(book.Right.raycastTarget);
            EngineHost.Frames(40);
            Assert.True(book.IsPageDragging);
            // After 40 more frames the corner must have reached (240, -210) within 0.01.
            Assert.True(Vector3.Distance(new Vector3(240, -210, 0), (Vector3)EngineHost.GetField(book, "corner")) < 0.01f);

            Assert.True(EngineHost.RunUntil(() => !book.IsPageDragging, 60));
            Assert.True(EngineHost.RunUntil(() => book.Conductor == null, 60));
            // A teaser release returns the page without turning it: the page stays 0, the raycast
            // target comes back and the right texture is cleared.
            Assert.Equal(0, book.currentPage);
            Assert.True(book.Right.raycastTarget);
            Assert.Null(book.Right.texture);
        }

        [Fact]
        public void CanvasMeshRendererHandsOverItsMeshMaterialAndTexture()
        {
            Mesh mesh = new Mesh();
            Material material = new Material(Shader.Find("UI/Default"));
            HardCoreCanvasMeshRenderer r = Spawn<HardCoreCanvasMeshRenderer>("MeshUI", c =>
            {
                // The private mesh and material are set before the asserts, which require the
                // CanvasRenderer to use these exact instances.
                EngineHost.SetField(c, "mesh", mesh);
                EngineHost.SetField(c, "material", material);
            });
            CanvasRenderer cr = r.GetComponent<CanvasRenderer>();
            Canvas canvas = r.GetComponent<Canvas>();
            Texture2D texture = new Texture2D(4, 4);
            // The Texture setter must write into the shared material's mainTexture, and the
            // sorting setters must forward to the Canvas.
            r.Texture = texture;
            r.SortingLayerName = "Front";
            r.OrderInLayer = 7;
            Assert.Same(mesh, cr.currentMesh);
            Assert.Same(material, cr.GetMaterial());
            Assert.Same(texture, material.mainTexture);
            Assert.Equal("Front", canvas.sortingLayerName);
            Assert.Equal(7, canvas.sortingOrder);

            // HardCoreSortingLayer converts implicitly from and to string, keeping the name.
            HardCoreSortingLayer layer = "Back";
            Assert.Equal("Back", (string)layer);
            HardCoreAudioClip clip = new HardCoreAudioClip { Clip = AudioClip.Create("ding", 100, 1, 100, false), Volume = 0.5f };
            // ToString must start with the clip name and the volume to two decimals.
            Assert.StartsWith("HardCoreAudioClip (ding@0.50", clip.ToString());
        }

        [Fact]
        public void TriangulatorReturnsAPartialResultInTheSameWindingAsAFullOne()
        {
            // The points form a self-crossing bowtie, for which only one triangle (three indices)
            // comes back.
            Vector2[] bowtie = { new Vector2(0, 0), new Vector2(2, 2), new Vector2(2, 0), new Vector2(0, 2) };
            int[] t = HardCoreTriangulator.Triangulate(bowtie);
            Assert.Equal(3, t.Length);
            Vector2 a = bowtie[t[0]], b = bowtie[t[1]], c = bowtie[t[2]];
            // A negative z of the 2D cross product means the returned triangle winds clockwise in
            // a y-up plane.
            Assert.True((b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y) < 0f);
        }

        /// <summary>
        /// Unit quad of two triangles with two identity-bound bones: vertices 0 and 2 are weighted
        /// to bone 0 (BoneWeight defaults to index 0), vertices 1 and 3 to bone 1.
        /// </summary>
        private static Mesh Body()
        {
            return new Mesh
            {
                vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0) },
                triangles = new[] { 0, 2, 1, 1, 2, 3 },
                uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) },
                bindposes = new[] { Matrix4x4.identity, Matrix4x4.identity },
                boneWeights = new[] { new BoneWeight { boneIndex0 = 0 }, new BoneWeight { boneIndex0 = 1 }, new BoneWeight(), new BoneWeight { boneIndex0 = 1 } },
            };
        }

        /// <summary>
        /// Clamped 2x2 map whose pixels a, b, c, d sit at the UV corners (0,0), (1,0), (0,1) and
        /// (1,1), so Body vertex i samples the i-th colour.
        /// </summary>
        private static Texture2D Map(Color a, Color b, Color c, Color d)
        {
            Texture2D t = new Texture2D(2, 2) { wrapMode = TextureWrapMode.Clamp };
            t.SetPixel(0, 0, a); t.SetPixel(1, 0, b); t.SetPixel(0, 1, c); t.SetPixel(1, 1, d);
            return t;
        }

        [Fact]
        public void FurBuildsShellsFromTheBodyAndClothingCutsTheBody()
        {
            Transform character = new GameObject("Character").transform;
            Transform[] bones = { new GameObject("Hip").transform, new GameObject("Spine").transform };
            Color white = Color.white;
            EffectsFur fur = Spawn<EffectsFur>("Body", f =>
            {
                SkinnedMeshRenderer smr = f.gameObject.AddComponent<SkinnedMeshRenderer>();
                smr.sharedMesh = Body();
                smr.bones = bones;
                f.shellsAmount = 3;
                f.shellsMaterial = new Material(Shader.Find("Fur"));
                f.vertexMap = Map(white, white, white, new Color(1, 1, 0, 1));
                f.clothingReference = new GameObject[0];
            }, character);
            SkinnedMeshRenderer body = fur.GetComponent<SkinnedMeshRenderer>();
            EngineHost.Frame();

            Mesh shells = character.Find("__Body_fur").GetComponent<SkinnedMeshRenderer>().sharedMesh;
            // Three shells of four vertices give 12 vertices. Each shell keeps only triangle
            // 0,2,1, offset by 4 per shell; triangle 1,2,3, which uses vertex 3 with its differing
            // map pixel, is left out of every shell.
            Assert.Equal(12, shells.vertexCount);
            Assert.Equal(new[] { 0, 2, 1, 4, 6, 5, 8, 10, 9 }, shells.triangles);
            // Shell alpha rises per layer: vertices 0 and 3 of shell one have 1/3, vertex 4 of
            // shell two has 2/3, and vertex 8 of shell three has 1.
            Assert.Equal(new[] { 1f / 3, 1f / 3, 2f / 3, 1f }, new[] { 0, 3, 4, 8 }.Select(i => shells.colors[i].a));
            // The second shell copies the body's per-vertex bone indices 0, 1, 0, 1.
            Assert.Equal(new[] { 0, 1, 0, 1 }, shells.boneWeights.Skip(4).Take(4).Select(w => w.boneIndex0));

            GameObject shirt = new GameObject("Shirt");
            EffectsCloth cloth = shirt.AddComponent<EffectsCloth>();
            // The subtract map is set only at pixel (1,1), and atlasX picks the atlas layout used
            // when the shirt's UVs are remapped.
            cloth.indicesSubtractMap = Map(Color.clear, Color.clear, Color.clear, white);
            cloth.atlasX = 2;
            SkinnedMeshRenderer piece = new GameObject("ShirtMesh").AddComponent<SkinnedMeshRenderer>();
            piece.transform.parent = shirt.transform;
            piece.bones = new[] { new GameObject("Spine").transform };
            piece.sharedMesh = new Mesh { vertices = new Vector3[3], triangles = new[] { 0, 1, 2 }, uv = new[] { Vector2.zero, Vector2.right, Vector2.up }, boneWeights = new BoneWeight[3] };
            fur.clothingReference = new[] { shirt };
            EngineHost.Frame();

            // Once the shirt is referenced, the body keeps only triangle 1,2,3, the clothing UV
            // (1,0) becomes (0.5, 0.75), the shirt's Spine bone maps by name to body bone 1, and
            // the fur shells lose every triangle.
            Assert.Equal(new[] { 1, 2, 3 }, body.sharedMesh.triangles);
            Mesh clothes = character.Find("__Body_clothing").GetComponent<SkinnedMeshRenderer>().sharedMesh;
            Assert.Equal(new Vector2(0.5f, 0.75f), clothes.uv[1]);
            Assert.All(clothes.boneWeights, w => Assert.Equal(1, w.boneIndex0));
            Assert.Empty(character.Find("__Body_fur").GetComponent<SkinnedMeshRenderer>().sharedMesh.triangles);
        }

        [Fact]
        public void FurTakesNoShellsAndClothingWithoutClothTileOrKnownBones()
        {
            Transform character = new GameObject("Character").transform;
            GameObject hat = new GameObject("Hat");
            SkinnedMeshRenderer piece = new GameObject("HatMesh").AddComponent<SkinnedMeshRenderer>();
            piece.transform.parent = hat.transform;
            piece.bones = new[] { new GameObject("Tail").transform };
            piece.sharedMesh = new Mesh { vertices = new Vector3[3], triangles = new[] { 0, 1, 2 }, uv = new[] { Vector2.zero, Vector2.right, Vector2.up }, boneWeights = new BoneWeight[3] };
            Spawn<EffectsFur>("Body", f =>
            {
                SkinnedMeshRenderer smr = f.gameObject.AddComponent<SkinnedMeshRenderer>();
                smr.sharedMesh = Body();
                smr.bones = new[] { new GameObject("Hip").transform, new GameObject("Spine").transform };
                // No shells are requested, and the hat has no EffectsCloth, so its UVs must stay
                // unchanged.
                f.shellsAmount = 0;
                f.shellsMaterial = new Material(Shader.Find("Fur"));
                f.clothingReference = new[] { hat };
            }, character);
            EngineHost.Frame();

            Mesh clothes = character.Find("__Body_clothing").GetComponent<SkinnedMeshRenderer>().sharedMesh;
            Assert.Equal(Vector2.right, clothes.uv[1]);
            // Tail is not among the body's bones, so the weights fall back to index 0, a
            // BoneIndexing warning names the bone, and no exception is logged.
            Assert.All(clothes.boneWeights, w => Assert.Equal(0, w.boneIndex0));
            Assert.Contains(Log, l => l.StartsWith("Warning: BoneIndexing issue(s):\nTail is not a bone of Body"));
            Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void DownloadQueueRunsWithoutHandlersAndDropsAFailedDownload()
        {
            System.IO.Directory.CreateDirectory(TempRoot);
            System.IO.File.WriteAllText(System.IO.Path.Combine(TempRoot, "bundle"), "{}");
            DownloadQueue queue = new DownloadQueue();
            foreach (string file in new[] { "bundle", "missing" })
            {
                // The first file exists and the second does not; each must leave the queue not
                // busy within 10 frames.
                queue.PopulateQueue("file://" + System.IO.Path.Combine(TempRoot, file));
                // The queue is pumped by calling ProcessDownloads on every polled frame, and no
                // handlers are attached, so completion and failure must both work without them.
                Assert.True(EngineHost.RunUntil(() => { queue.ProcessDownloads(); return !queue.IsBusy; }, 10));
            }
        }

        [Fact]
        public void RippleNodePlacesGrowsFadesAndReleasesPoolRipples()
        {
            Spawn<Camera>("Main Camera", c => c.tag = "MainCamera");
            GameObject wall = GameObject.CreatePrimitive(PrimitiveType.Cube);
            wall.transform.position = new Vector3(0, 0, 10);
            // The wall's front face lies at z 9.5, half of its unit depth in front of its centre
            // at 10.
            wall.transform.localScale = new Vector3(20, 20, 1);
            Ripple ripple = Spawn<Ripple>("Water", r => { r.ripplePool = 3; r.rippleMesh = new Mesh(); r.rippleMaterial = new Material(Shader.Find("Ripple")); });
            ScriptExecutor executor = Spawn<ScriptExecutor>("Graph");
            EngineHost.Frame();
            GameObject[] pool = (GameObject[])EngineHost.GetField(ripple, "ripple");

            RippleNode node = new RippleNode();
            node.SetInput("Method", RippleNode.Action.Update);
            node.SetInput("Input", new Vector3(960, 540, 0));
            executor.Execute(node);
            // The ray from the screen point hits the wall face at z 9.5, and the ripple is placed
            // 0.003 nearer the camera, at 9.497.
            Assert.True(Vector3.Distance(new Vector3(0, 0, 9.497f), pool[0].transform.position) < 1e-4f);
            EngineHost.Frames(30);
            Renderer rend = pool[0].GetComponent<Renderer>();
            float a = rend.material.GetFloat("_AlphaMain");
            Assert.InRange(a, 0.55f, 0.6f);
            // Size follows alpha: the x scale equals Lerp(0.1, 5, alpha), read from the same
            // frame.
            Assert.Equal(Mathf.Lerp(0.1f, 5f, a), pool[0].transform.localScale.x, 3);
            EngineHost.Frames(25);
            // After 25 more frames the ripple has faded out and its renderer is disabled.
            Assert.False(rend.enabled);

            foreach (RippleNode.Action action in new[] { RippleNode.Action.Release, RippleNode.Action.Zenlebex })
            {
                node = new RippleNode();
                node.SetInput("Method", action);
                node.SetInput("Input", new Vector3(2, 0, 0));
                executor.Execute(node);
            }
            // After Release and then Zenlebex at (2, 0, 0), pool slot 1 sits at that point raised
            // 0.003 in y, and the selection index has moved on to 2.
            Assert.Equal(new Vector3(2, 0.003f, 0), pool[1].transform.position);
            Assert.Equal(2, (int)EngineHost.GetField(ripple, "rippleSelected"));
        }

        [Fact]
        public void SmallPiecesEachDoTheirChange()
        {
            Camera cam = Spawn<Camera>("Main Camera", c => c.tag = "MainCamera");
            PrototypeMagniGlass glass = Spawn<PrototypeMagniGlass>("Glass", g => { g.offsetX = 2; g.offsetY = 2; g.startPosition = new Vector3(0, -1, 0); });
            Input.mousePosition = new Vector3(1440, 810);
            Input.SetKey(KeyCode.Mouse0, true);
            EngineHost.Frames(40);
            // While the mouse button is held, the glass moves to (0.5, 0.5, 0) within 40 frames;
            // after release it returns to its start position.
            Assert.Equal(new Vector3(0.5f, 0.5f, 0), glass.transform.localPosition);
            Input.SetKey(KeyCode.Mouse0, false);
            EngineHost.Frames(40);
            Assert.Equal(new Vector3(0, -1, 0), glass.transform.localPosition);

            GameObject balloon = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            Material skin = new Material(Shader.Find("Balloon"));
            Spawn<MeshRenderer>("mesh_balloon", m => m.material = skin, balloon.transform);
            PrototypeSplosh splosh = balloon.AddComponent<PrototypeSplosh>();
            // The pop grows the balloon to about four times its size and raises the child
            // material's cutoff to around 0.8 after 60 frames. The balloon is destroyed within 20
            // more frames, and the cutoff ends at 1.
            splosh.PopStart();
            EngineHost.Frames(60);
            Assert.InRange(balloon.transform.localScale.x, 3.8f, 4.2f);
            Material cut = balloon.transform.Find("mesh_balloon").GetComponent<Renderer>().material;
            Assert.InRange(cut.GetFloat("_Cutoff"), 0.75f, 0.85f);
            Assert.True(EngineHost.RunUntil(() => balloon == null, 20));
            Assert.Equal(1f, cut.GetFloat("_Cutoff"));

            Image icon = Spawn<Image>("Icon");
            Spawn<PulsateNotificationIcon>("Pulse", p => EngineHost.SetField(p, "iconImage", icon));
            EngineHost.Frames(10);
            // The icon's alpha follows Lerp(0.4, 0.7, (cos(t) + 1) / 2), so it swings between 0.4
            // and 0.7 with Time.time.
            Assert.Equal(Mathf.Lerp(0.4f, 0.7f, (Mathf.Cos(Time.time) + 1f) * 0.5f), icon.color.a, 4);

            Background bg = Spawn<Background>("Background", b => b.material = new Material(Shader.Find("Bg")));
            EngineHost.Frame();
            Assert.Same(cam.transform, bg.transform.parent);
            // The background parents itself to the main camera, builds a four-vertex mesh, scales
            // it to these values and sets its material's render queue to 30.
            Assert.Equal(new Vector3(4.91f, 4.91f * 0.5625f, 0f), bg.transform.localScale);
            Assert.Equal(4, bg.GetComponent<MeshFilter>().mesh.vertexCount);
            Assert.Equal(30, bg.GetComponent<MeshRenderer>().material.renderQueue);

            AudioClip ding = AudioClip.Create("ding", 100, 1, 100, false);
            PlayAudioClip player = Spawn<PlayAudioClip>("Player", p => p.soundClips = new[] { ding });
            player.PlayClip(0);
            // Unity's AudioSource.PlayClipAtPoint creates a temporary object named "One shot
            // audio", so finding that object holding the clip shows the clip was played that way.
            Assert.Same(ding, GameObject.Find("One shot audio").GetComponent<AudioSource>().clip);
        }
    }
}
