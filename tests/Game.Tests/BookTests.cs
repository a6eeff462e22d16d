/*
 * Builds the book scene in code and plays it through the engine host, frame by frame. OpenBook
 * creates every panel, audio channel, page holder and the loader under one inactive root, using
 * page prefabs from PagePrefab. It sets their serialized fields by name through
 * EngineHost.SetField, then activates the root and runs frames until the first page has loaded.
 * Tests then act as a user would, through EventSystem.Click by object name, direct calls, and
 * simulated microphone, pen and pointer input. They read results from components, or from private
 * fields through EngineHost.GetField. Static state such as Book.Mode and Application.platform is
 * reset per test in the constructor and in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Acronym;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The book scene is content: each test builds the book's objects as that scene holds them.</summary>
    public class BookTests : EngineTest
    {
        /// <summary>
        /// Written by the constructor to Resources/page.bytes. Every page prefab's bytesAsset names
        /// it by the path page, and the read-aloud test checks that the texture loaded from it is 1
        /// pixel wide.
        /// </summary>
        private const string Png1x1 = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==";

        private Transform root;
        private Panel_ReadBook readPanel;
        private Panel_Record recordPanel;
        private GameObject nextHighlight;
        private BookLoader loader;
        private readonly List<BookText> firstPageTexts = new List<BookText>();

        public BookTests()
        {
            // Book.Mode and Application.platform are static, so each instance starts from ICanRead
            // on a Linux player. Tests that read aloud switch to ReadToMe before OpenBook, and the
            // recording test leaves the mode at RecordableMixed.
            Book.Mode = Book.ReadMode.ICanRead;
            Application.platform = RuntimePlatform.LinuxPlayer;
            // The page resource is placed under the test's temporary root, and OpenBook sets
            // useResourcesInsteadOfAssetbundles so that pages load from Resources.
            Directory.CreateDirectory(Path.Combine(TempRoot, "Resources"));
            File.WriteAllBytes(Path.Combine(TempRoot, "Resources", "page.bytes"), Convert.FromBase64String(Png1x1));
        }

        public override void Dispose()
        {
            // Puts the platform back after the permission test has switched it to Android.
            Application.platform = RuntimePlatform.LinuxPlayer;
            base.Dispose();
        }

        /// <summary>
        /// Every UI object gets a RectTransform first, then the requested components. SetParent
        /// with worldPositionStays false keeps the local layout, and a null parent leaves the
        /// object at the scene root, as the prefabs are.
        /// </summary>
        private static GameObject Ui(string name, Transform parent, params Type[] types)
        {
            GameObject go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(types).ToArray());
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// fields is a flat list of name and value pairs set by reflection, such as "m_oid", 4242u.
        /// An odd count throws IndexOutOfRangeException when the last name has no value.
        /// </summary>
        private static T Add<T>(GameObject go, params object[] fields) where T : Component
        {
            T c = go.AddComponent<T>();
            for (int i = 0; i < fields.Length; i += 2) { EngineHost.SetField(c, (string)fields[i], fields[i + 1]); }
            return c;
        }

        /// <summary>
        /// Creates a mono clip at 1000 Hz, so the sample count equals the milliseconds: 0.5 s gives
        /// 500 samples and 1 s gives 1000.
        /// </summary>
        private static AudioClip Clip(string name, float seconds)
        {
            return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
        }

        /// <summary>
        /// The buttons are named after the widget with Yes or No appended, which is how the yes/no
        /// test clicks AskNo and AskYes.
        /// </summary>
        private static YesNoWidget YesNo(string name, Transform parent)
        {
            GameObject go = Ui(name, parent);
            return Add<YesNoWidget>(go, "m_yesButton", Ui(name + "Yes", go.transform, typeof(Button)).GetComponent<Button>(),
                "m_noButton", Ui(name + "No", go.transform, typeof(Button)).GetComponent<Button>());
        }

        /// <summary>A page prefab: its texts, each with its record button, and the items the test adds.</summary>
        private BookPage PagePrefab(int number, Action<Transform> items)
        {
            // The prefab starts inactive, and FindObjectsOfType, which CurrentPage uses, skips
            // inactive objects.
            GameObject go = Ui("Page" + number, null, typeof(RawImage));
            go.SetActive(false);
            BookPage page = go.AddComponent<BookPage>();
            EngineHost.SetField(page, "bytesAsset", new ResourceReference());
            EngineHost.SetField(page.bytesAsset, "path", "page");
            // Each page has two sentences. Each is a 1-second clip named p<page>s<index>, with
            // words starting at 0, 0.3 and 0.6 s. Each text gets a record button named
            // Record<page>_<index>, whose click goes to RecordButton.OnButtonClick.
            for (int i = 0; i < 2; i++)
            {
                GameObject t = Ui("Text" + number + "_" + i, go.transform, typeof(Text));
                t.GetComponent<Text>().text = "The cat sat";
                page.texts.Add(Add<BookText>(t, "sentenceClip", Clip("p" + number + "s" + i, 1f), "wordTimes", new[] { 0f, 0.3f, 0.6f }));
                GameObject record = Ui("Record" + number + "_" + i, t.transform, typeof(Button));
                record.GetComponent<Button>().onClick.AddPersistentListener(Add<RecordButton>(record, "m_maxClipDuration", 1), "OnButtonClick");
            }
            // This runs once per prefab, so an item that a test adds exists on every page.
            items?.Invoke(go.transform);
            return page;
        }

        /// <summary>Builds the book with its pages and runs until the first page has loaded.</summary>
        private void OpenBook(int pageCount, bool recordable = true, Action<Transform> extra = null, Action<Transform> pageItems = null)
        {
            GameObject rootGo = new GameObject("Book", typeof(RectTransform), typeof(Canvas));
            // As in Unity, components on an inactive root run Awake and OnEnable only once it is
            // activated at the end, which is after their fields have been set here.
            rootGo.SetActive(false);
            root = rootGo.transform;

            GameObject read = Ui("ReadPanel", root);
            GameObject prev = Ui("Previous", read.transform, typeof(Button));
            GameObject next = Ui("Next", read.transform, typeof(Button));
            nextHighlight = Ui("NextHighlight", read.transform);
            readPanel = Add<Panel_ReadBook>(read, "previousButton", prev.GetComponent<Button>(), "nextButton", next.GetComponent<Button>(), "nextHighlight", nextHighlight);
            // AvailableMethods is empty. Previous and Next reach PreviousPage and NextPage through
            // persistent listeners, which EventSystem.Click fires.
            PageTurnMethod method = Add<PageTurnMethod>(Ui("TurnMethod", root), "ReadBookPanel", readPanel, "AvailableMethods", new List<PageTurnMethod.TurnMethod>());
            prev.GetComponent<Button>().onClick.AddPersistentListener(method, "PreviousPage");
            next.GetComponent<Button>().onClick.AddPersistentListener(method, "NextPage");

            GameObject rec = Ui("RecordPanel", root);
            recordPanel = Add<Panel_Record>(rec);
            foreach (string w in new[] { "m_existingAudioWidget", "m_newAudioWidget", "m_oldNewPopup", "m_cantCleanWidget" }) { EngineHost.SetField(recordPanel, w, Ui(w, rec.transform)); }
            foreach (string t in new[] { "m_recordText", "m_dontUseText" }) { EngineHost.SetField(recordPanel, t, Ui(t, rec.transform, typeof(Text)).GetComponent<Text>()); }
            // Each button sits in its own group object named with Group appended. GameObject.Find
            // returns only active objects, so the recording test finds these groups by name to see
            // which buttons are shown.
            foreach (string b in new[] { "m_recordNewButton", "m_playNewButton", "m_useNewButton", "m_dontUseButton" }) { EngineHost.SetField(recordPanel, b, Ui(b, Ui(b + "Group", rec.transform).transform, typeof(Button)).GetComponent<Button>()); }
            EngineHost.SetField(recordPanel, "m_recordWidget", Add<RecordWidget>(Ui("RecordWidget", rec.transform)));
            EngineHost.SetField(recordPanel, "m_requestWidget", Add<RequestRecordWidget>(Ui("RequestWidget", rec.transform)));
            // Built with YesNo, so each dialog has its own Yes and No buttons.
            foreach (string y in new[] { "m_overwriteWidget", "m_unsavedWidget", "m_discardWidget", "m_diskFullWidget" }) { EngineHost.SetField(recordPanel, y, YesNo(y, rec.transform)); }
            Add<Panel_Loading>(Ui("Loading", root));
            Add<Panel_InterstitialLoad>(Ui("Interstitial", root));
            Add<Panel_Error>(Ui("Error", root));

            GameObject audio = Ui("Audio", root);
            Add<BookAudio>(audio, "sentenceChannel", Ui("Sentence", audio.transform, typeof(BookAudioChannel)).GetComponent<BookAudioChannel>(),
                "wordChannel", Ui("Word", audio.transform, typeof(BookAudioChannel)).GetComponent<BookAudioChannel>());
            Ui("PageTurn", root, typeof(BookPageTurn));

            // Two holders, each with a canvas, an orthographic camera with a zoomer and a
            // background image; the destroyed-holder test needs a second holder besides the
            // current one.
            BookPageController[] holders = new BookPageController[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject holder = Ui("Holder" + i, root);
                Ui("Canvas", holder.transform, typeof(Canvas));
                GameObject cam = Ui("Camera", holder.transform, typeof(Camera), typeof(BookCameraZoomer));
                cam.GetComponent<Camera>().orthographic = true;
                holders[i] = Add<BookPageController>(holder, "bgImage", Ui("Background", holder.transform, typeof(Image)).GetComponent<Image>());
            }

            BookAsset asset = ScriptableObject.CreateInstance<BookAsset>();
            asset.name = "TestBook";
            asset.recordable = recordable;
            // One asset entry per page, each with a 4 by 4 thumbnail sprite, matching the
            // pageCount prefabs built on the next line.
            asset.pages = Enumerable.Range(0, pageCount).Select(i => new BookAsset.Page { thumbnail = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero) }).ToList();
            BookPage[] pages = Enumerable.Range(0, pageCount).Select(i => PagePrefab(i, pageItems)).ToArray();
            // extra runs before the loader is added so that a thumbnails panel it builds can be
            // passed in. GetComponentInChildren needs includeInactive true because the root is
            // still inactive.
            extra?.Invoke(root);
            loader = Add<BookLoader>(Ui("Loader", root), "book", asset, "pages", pages, "pageHolders", holders,
                "useResourcesInsteadOfAssetbundles", true, "thumbnailsPanel", root.GetComponentInChildren<Panel_Thumbnails>(true));

            // UI is added last. RunUntil then waits up to 100 frames for page 0 to finish loading,
            // and two more frames run before the test acts.
            rootGo.AddComponent<UI>();
            rootGo.SetActive(true);
            Assert.True(EngineHost.RunUntil(() => loader.CurrentPageIndex == 0 && !loader.IsLoading, 100));
            EngineHost.Frames(2);
        }

        private BookPage CurrentPage
        {
            // Single throws unless exactly one found page is the one the loader reports as
            // current.
            get { return Object.FindObjectsOfType<BookPage>().Single(p => loader.GetPageIndexForLoadedPage(p) == loader.CurrentPageIndex); }
        }

        private BookPageController CurrentHolder
        {
            // Single throws if neither holder, or both, hold the current page.
            get { return Object.FindObjectsOfType<BookPageController>().Single(h => h.ActivePageEquals(CurrentPage)); }
        }

        private static AudioSource Sentence
        {
            // The sentence channel is private, so it is read by reflection; its clip name tells
            // which sentence or recording is playing.
            get { return ((BookAudioChannel)EngineHost.GetField(Book.Audio, "sentenceChannel")).GetComponent<AudioSource>(); }
        }

        private static bool TurningForward
        {
            // This is a private flag of the page turn. The tests expect it true for a turn to a
            // later page and false for a turn back.
            get { return (bool)EngineHost.GetField(Book.PageTurn, "forward"); }
        }

        [Fact]
        public void PageIsReadAloudWithTheWordHighlightFollowingTheAudio()
        {
            Book.Mode = Book.ReadMode.ReadToMe;
            // Spawned before OpenBook so that, once the book is open, it reports that the content
            // finished loading.
            ContentApplicationTalk player = Spawn<ContentApplicationTalk>("ContentApplicationTalk");
            OpenBook(2);
            Assert.True(player.IsContentFinishedLoading);
            BookPage page = CurrentPage;
            Assert.Equal(1, ((Texture2D)page.GetComponent<RawImage>().texture).width);
            Assert.True(readPanel.IsReading);
            Assert.Equal("p0s0", Sentence.clip.name);

            // 0.35 s lies between the word times 0.3 and 0.6, so the second word, cat, is the one
            // wrapped in the colour tag.
            Assert.True(EngineHost.RunUntil(() => Book.Audio.SentenceTime >= 0.35f, 60));
            Assert.Equal("The <color=#FF0000FF>cat</color> sat", page.texts[0].GetComponent<Text>().text);

            // After the first 1-second sentence, p0s1 plays; when reading ends, the next-page
            // highlight shows.
            Assert.True(EngineHost.RunUntil(() => Sentence.clip.name == "p0s1", 120));
            Assert.True(EngineHost.RunUntil(() => !readPanel.IsReading, 120));
            Assert.True(nextHighlight.activeSelf);

            // Restart plays the first sentence again within one frame.
            CurrentHolder.Restart();
            EngineHost.Frame();
            Assert.Equal("p0s0", Sentence.clip.name);
            Assert.True(Book.Audio.IsSentencePlaying);

            // StopReading(0.5f) fades rather than cuts. After 10 frames the volume is between 0.1
            // and 0.9, playback ends within 40 more frames, and the text loses its markup.
            CurrentHolder.StopReading(0.5f);
            EngineHost.Frames(10);
            Assert.InRange(Sentence.volume, 0.1f, 0.9f);
            Assert.True(EngineHost.RunUntil(() => !Book.Audio.IsSentencePlaying, 40));
            Assert.Equal("The cat sat", page.texts[0].GetComponent<Text>().text);
        }

        [Fact]
        public void NextAndPreviousTurnThePageAndTheEndButtonsHide()
        {
            OpenBook(3);
            // Previous is inactive on the first page, and GameObject.Find returns only active
            // objects, so Previous is taken from the panel's field instead.
            GameObject prev = ((Button)EngineHost.GetField(readPanel, "previousButton")).gameObject, next = GameObject.Find("Next");
            Assert.False(prev.activeSelf);
            Assert.True(next.activeSelf);

            Assert.True(EventSystem.Click("Next"));
            // Next starts a forward turn that uses a render texture, then loads page 1, and both
            // buttons show on this middle page.
            Assert.True(EngineHost.RunUntil(() => Book.PageTurn.IsTurning, 30));
            Assert.True(TurningForward);
            Assert.NotNull(EngineHost.GetField(Book.PageTurn, "renderTexture"));
            Assert.True(EngineHost.RunUntil(() => !loader.IsLoading, 100));
            Assert.Equal(1, loader.CurrentPageIndex);
            Assert.True(prev.activeSelf && next.activeSelf);

            // Page 2 is the last of three, so Next hides there.
            EventSystem.Click("Next");
            Assert.True(EngineHost.RunUntil(() => loader.CurrentPageIndex == 2 && !loader.IsLoading, 100));
            Assert.False(next.activeSelf);
            Assert.True(prev.activeSelf);

            // Previous turns backwards to page 1, and Next comes back.
            EventSystem.Click("Previous");
            Assert.True(EngineHost.RunUntil(() => Book.PageTurn.IsTurning, 30));
            Assert.False(TurningForward);
            Assert.True(EngineHost.RunUntil(() => loader.CurrentPageIndex == 1 && !loader.IsLoading, 100));
            Assert.True(next.activeSelf);
        }

        private Panel_Thumbnails BuildThumbnails(Transform parent)
        {
            // The scroll view is 800 wide, with cells of 200 by 150.
            GameObject panel = Ui("Thumbnails", parent, typeof(Image));
            GameObject scroll = Ui("Scroll", panel.transform);
            ((RectTransform)scroll.transform).sizeDelta = new Vector2(800, 200);
            GameObject content = Ui("Content", scroll.transform, typeof(GridLayoutGroup));
            content.GetComponent<GridLayoutGroup>().cellSize = new Vector2(200, 150);
            ScrollRect scrollRect = Add<ScrollRect>(scroll, "m_Content", (RectTransform)content.transform);
            // The prefab is a root object that is kept inactive while UIThumbnail is added and
            // wired, then activated as a template.
            GameObject prefab = Ui("ThumbPrefab", null, typeof(Button), typeof(Image));
            prefab.SetActive(false);
            GameObject highlight = Ui("Highlight", prefab.transform);
            Add<UIThumbnail>(prefab, "m_image", prefab.GetComponent<Image>(), "m_highlight", highlight);
            prefab.SetActive(true);
            // The tween starts disabled, and the panel takes it as positionTween.
            RectTweenPosition tween = Add<RectTweenPosition>(panel, "to", new Vector2(0, 200), "duration", 0.2f);
            tween.enabled = false;
            return Add<Panel_Thumbnails>(panel, "thumbnailPrefab", prefab, "scrollRect", scrollRect, "positionTween", tween, "image", panel.GetComponent<Image>());
        }

        [Fact]
        public void ThumbnailsPauseHighlightCentreAndATapTurnsThePage()
        {
            // Reading aloud is on so that the test can see Show pause the audio.
            Book.Mode = Book.ReadMode.ReadToMe;
            OpenBook(3, extra: r => BuildThumbnails(r));
            Panel_Thumbnails thumbnails = root.GetComponentInChildren<Panel_Thumbnails>(true);
            thumbnails.Show();
            UIThumbnail[] items = thumbnails.GetComponentsInChildren<UIThumbnail>();
            // Tapping the second thumbnail turns to page 1.
            items[1].GetComponent<Button>().onClick.Invoke();
            Assert.True(EngineHost.RunUntil(() => loader.CurrentPageIndex == 1 && !loader.IsLoading, 100));

            thumbnails.Show();
            // While the panel shows, the sentence time stays the same over 20 frames.
            Assert.True(Book.Audio.IsPaused);
            float time = Book.Audio.SentenceTime;
            EngineHost.Frames(20);
            Assert.Equal(time, Book.Audio.SentenceTime);
            // Only the current page's thumbnail has its highlight child active. With three items,
            // centring the middle one puts the scroll at 0.5, checked to 3 decimals.
            Assert.Equal(new[] { false, true, false }, items.Select(t => t.transform.GetChild(0).gameObject.activeSelf).ToArray());
            Assert.Equal(0.5f, thumbnails.GetComponentInChildren<ScrollRect>().horizontalNormalizedPosition, 3);

            // Hide unpauses at once, while the panel itself only goes inactive within 60 frames.
            thumbnails.Hide();
            Assert.False(Book.Audio.IsPaused);
            Assert.True(EngineHost.RunUntil(() => !thumbnails.gameObject.activeSelf, 60));

            thumbnails.Show();
            // A tap on a later page's thumbnail turns forward.
            items[2].GetComponent<Button>().onClick.Invoke();
            Assert.True(EngineHost.RunUntil(() => Book.PageTurn.IsTurning, 30));
            Assert.True(TurningForward);
            Assert.True(EngineHost.RunUntil(() => loader.CurrentPageIndex == 2 && !loader.IsLoading, 100));
        }

        [Fact]
        public void WordPastTheEndAndAOnePageStripAreHandled()
        {
            string[] words = { "a", "bc" };
            // GetMinMax gives the first and last character index of a word. In "a bc", word 1 is
            // "bc" at 2 to 3, and word 2 lies past the last word, so it gives (-1, -1).
            Assert.Equal(Tuple.Create(2, 3), BookTextHelper.GetMinMax("a bc", words, 1, 0));
            Assert.Equal(Tuple.Create(-1, -1), BookTextHelper.GetMinMax("a bc", words, 2, 0));

            // A strip with a single thumbnail leaves the scroll position at 0.
            OpenBook(1, extra: r => BuildThumbnails(r));
            Panel_Thumbnails thumbnails = root.GetComponentInChildren<Panel_Thumbnails>(true);
            thumbnails.Show();
            Assert.Equal(0f, thumbnails.GetComponentInChildren<ScrollRect>().horizontalNormalizedPosition);
        }

        [Fact]
        public void DestroyedPageHolderLeavesTheScreenSizeEvent()
        {
            OpenBook(2);
            BookPageController holder = Object.FindObjectsOfType<BookPageController>().First(h => h != CurrentHolder);
            // Destroy takes effect at the end of the frame, so a frame runs first. After it, no
            // OnScreenSizeChanged handler targets the destroyed holder, and exactly one handler
            // remains.
            Object.Destroy(holder.gameObject);
            EngineHost.Frame();
            Assert.DoesNotContain(Book.UI.OnScreenSizeChanged.GetInvocationList(), d => ReferenceEquals(d.Target, holder));
            Assert.Single(Book.UI.OnScreenSizeChanged.GetInvocationList());
        }

        [Fact]
        public void RecordedTakeIsSavedAsWavAndReadInRecordableMixed()
        {
            OpenBook(1);
            // Permission is granted and one device is present. Its input is the samples 0.5 and
            // -0.5, so a saved take starts with 0.5.
            Application.SetUserAuthorization(UserAuthorization.Microphone, true);
            Microphone.SetDevices("Microphone");
            Microphone.SetInput(new[] { 0.5f, -0.5f });

            // This is the record button of the second text on page 0. Find returns null once
            // RecordWidget is inactive, that is, once recording has ended; the take then plays as
            // Recording, and the use group shows.
            Assert.True(EventSystem.Click("Record0_1"));
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("RecordWidget") == null, 240));
            Assert.Equal("Recording", Sentence.clip.name);
            Assert.NotNull(GameObject.Find("m_useNewButtonGroup"));
            // With no device, recording yields no take, so the use and play groups stay hidden.
            Microphone.SetDevices();
            recordPanel.RecordNewClip();
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("RecordWidget") == null, 240));
            Assert.Null(GameObject.Find("m_useNewButtonGroup"));
            Assert.Null(GameObject.Find("m_playNewButtonGroup"));
            Microphone.SetDevices("Microphone");
            recordPanel.RecordNewClip();
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("RecordWidget") == null, 240));
            // UseNewClip writes the take to the recording path for page 0, paragraph 1.
            recordPanel.UseNewClip();

            string path = Recording.GetFullRecordingPath(0, 1);
            // The file starts with the RIFF tag of a WAV file, and reading it back gives a first
            // sample of 0.5 to 2 decimals.
            Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(path), 0, 4));
            AudioClip take = AudioRecorder.instance.LoadFromFile(path);
            Assert.Equal(22050, take.samples);
            float[] data = new float[2];
            take.GetData(data, 0);
            Assert.Equal(0.5f, data[0], 2);
            // Keeping a take switches the book to RecordableMixed and closes the panel. Reading
            // then plays the recording, page00_paragraph01, for that sentence.
            Assert.Equal(Book.ReadMode.RecordableMixed, Book.Mode);
            Assert.False(recordPanel.gameObject.activeSelf);

            CurrentHolder.StartReading();
            Assert.True(EngineHost.RunUntil(() => Sentence.clip.name == "page00_paragraph01", 120));

            // The existing take: played, kept, or replaced by a new one.
            EventSystem.Click("Record0_1");
            // With a take already saved, the panel opens on the existing-audio widget. Playing
            // puts that clip on the sentence channel, and keeping it closes the panel.
            Assert.True(GameObject.Find("m_existingAudioWidget").activeSelf);
            recordPanel.PlayExistingClip();
            Assert.Equal("page00_paragraph01", Sentence.clip.name);
            recordPanel.UseExistingClip();
            Assert.False(recordPanel.gameObject.activeSelf);
            EventSystem.Click("Record0_1");
            // A new take with input -0.25 overwrites the same file, so its first sample becomes
            // -0.25.
            Microphone.SetInput(new[] { -0.25f });
            recordPanel.RecordNewClip();
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("RecordWidget") == null, 240));
            recordPanel.UseNewClip();
            AudioRecorder.instance.LoadFromFile(path).GetData(data, 0);
            Assert.Equal(-0.25f, data[0], 2);
        }

        [Fact]
        public void RefusedPermissionAndFullDiskShowTheirWidgets()
        {
            OpenBook(1);
            // On Android, with permission missing and the request answered no, the first Open only
            // logs the refusal and shows no request widget.
            Application.platform = RuntimePlatform.Android;
            Application.SetUserAuthorization(UserAuthorization.Microphone, false);
            Application.SetUserAuthorizationAnswer(UserAuthorization.Microphone, false);
            recordPanel.Open(0, 0, 1, "x", null);
            EngineHost.Frames(2);
            Assert.Contains("Log: y u no give me record permissions?!", Log);
            Assert.Null(GameObject.Find("RequestWidget"));

            // A second Open shows the request widget and does not record.
            recordPanel.Open(0, 0, 1, "x", null);
            Assert.True(GameObject.Find("RequestWidget").activeSelf);
            Assert.Null(GameObject.Find("RecordWidget"));

            Application.SetUserAuthorization(UserAuthorization.Microphone, true);
            // With permission granted, int.MaxValue as the third argument makes Open show the
            // disk-full dialog instead of recording.
            recordPanel.Open(0, 0, int.MaxValue, "x", null);
            Assert.True(GameObject.Find("m_diskFullWidget").activeSelf);
            Assert.Null(GameObject.Find("RecordWidget"));
        }

        [Fact]
        public void YesNoCallsBackOnceWithTheAnswer()
        {
            YesNoWidget widget = YesNo("Ask", Ui("Canvas", null).transform);
            widget.SetActive(false);
            List<bool> answers = new List<bool>();
            widget.Open(answers.Add);
            EngineHost.Frame();
            // The second click on No returns false because the widget closed after the first one,
            // so the callback ran once, with false.
            Assert.True(EventSystem.Click("AskNo"));
            Assert.False(EventSystem.Click("AskNo"));
            Assert.Equal(new[] { false }, answers);
            Assert.False(widget.gameObject.activeSelf);

            object data = null;
            // This overload passes the user data back with the choice. The earlier callback is not
            // called again, so answers still holds one false.
            widget.Open((choice, userData) => data = userData, "page 2");
            Assert.True(EventSystem.Click("AskYes"));
            Assert.Equal("page 2", data);
            Assert.Equal(new[] { false }, answers);
        }

        [Fact]
        public void PageItemsPlayAnimateRecolourDragAndLoadImages()
        {
            AudioClip pop = Clip("pop", 0.5f);
            // The item is added to the page prefab. Its click runs three listeners in order:
            // sound, animation and colour.
            OpenBook(1, pageItems: page =>
            {
                GameObject prefabItem = Ui("Item", page, typeof(Button), typeof(Image), typeof(Animator));
                prefabItem.GetComponent<Animator>().AddState("Idle");
                prefabItem.GetComponent<Animator>().AddState("Wiggle");
                Button button = prefabItem.GetComponent<Button>();
                button.onClick.AddPersistentListener(Add<UIPlaySFX>(prefabItem, "audioClip", pop), "OnButtonClick");
                button.onClick.AddPersistentListener(Add<UIPlayAnimation>(prefabItem, "m_onClickAnimation", "Wiggle"), "OnButtonClick");
                button.onClick.AddPersistentListener(Add<UIChangeColor>(prefabItem, "colors", new[] { Color.white, Color.red }), "OnButtonClick");
            });
            GameObject item = GameObject.Find("Item");
            // One click enables the sound channel with pop and sets the next colour, red, at once.
            // The animator shows Wiggle a frame later, and a second click wraps the colours back
            // to white.
            Assert.True(EventSystem.Click("Item"));
            UIPlaySFX sfx = item.GetComponent<UIPlaySFX>();
            Assert.True(sfx.Channel.enabled);
            Assert.Equal(pop, sfx.Channel.GetComponent<AudioSource>().clip);
            Assert.Equal(Color.red, item.GetComponent<Image>().color);
            EngineHost.Frame();
            Assert.True(item.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Wiggle"));
            EventSystem.Click("Item");
            Assert.Equal(Color.white, item.GetComponent<Image>().color);

            Camera cam = Ui("DragCamera", root, typeof(Camera)).GetComponent<Camera>();
            cam.orthographic = true;
            // Momentum is off, so the position after the frame comes from the pointer move alone.
            UIDraggable drag = Add<UIDraggable>(Ui("Drag", root), "useMomentum", false, "maxDelta", 100f);
            EngineHost.Frame();
            Vector3 start = drag.transform.position;
            Input.mousePosition = new Vector3(960, 540, 0);
            drag.OnPointerDown(new PointerEventData(null) { position = Input.mousePosition, pressEventCamera = cam });
            // The pointer moves 108 pixels right, and a frame later the object is 1 world unit
            // further along x, to 3 decimals.
            Input.mousePosition = new Vector3(1068, 540, 0);
            EngineHost.Frame();
            Assert.Equal(start.x + 1f, drag.transform.position.x, 3);
            drag.OnPointerUp(new PointerEventData(null) { position = Input.mousePosition, pressEventCamera = cam });
            // ResetPosition puts the object back at its start, and Vector3 == compares within a
            // small tolerance.
            drag.ResetPosition();
            Assert.Equal(start, drag.transform.position);

            UIDynamicImage dynamic = Add<UIDynamicImage>(Ui("Dynamic", root, typeof(RawImage)));
            dynamic.StartCoroutine(dynamic.RuntimeLoadBytes("page", true));
            // After 3 frames, the page resource loaded by name is the RawImage's texture.
            EngineHost.Frames(3);
            Assert.Equal(1, dynamic.LoadedTexture.width);
            Assert.Same(dynamic.LoadedTexture, dynamic.GetComponent<RawImage>().texture);
            Texture2D first = dynamic.LoadedTexture;
            // Loading from the current page's reference destroys the earlier texture.
            // UnityEngine.Object's == reports a destroyed object as null, while Assert.Null would
            // only check the reference.
            EngineHost.SetField(dynamic, "bytesAsset", CurrentPage.bytesAsset);
            dynamic.StartCoroutine(dynamic.LoadImage(true));
            EngineHost.Frames(3);
            Assert.True(first == null);
            Assert.Same(dynamic.LoadedTexture, dynamic.GetComponent<RawImage>().texture);
        }

        [Fact]
        public void PenScanOfAnItemsOidClicksIt()
        {
            OpenBook(1, pageItems: page =>
            {
                GameObject prefabItem = Ui("Item", page, typeof(Button), typeof(Image));
                // UIChangeColor has no click listener here; the colour changes only after a pen
                // scan that matches m_oid, 4242.
                Add<UIChangeColor>(prefabItem, "colors", new[] { Color.white, Color.red });
                Add<OidScanListener>(prefabItem, "m_oid", 4242u);
            });
            GameObject item = GameObject.Find("Item");
            Devices.Pen.Connect();
            EngineHost.Frame();
            // Scanning 17 changes nothing, and scanning 4242 turns the item red; a frame runs
            // after each scan before the check.
            Devices.Pen.ScanOid(17);
            EngineHost.Frame();
            Assert.Equal(Color.white, item.GetComponent<Image>().color);
            Devices.Pen.ScanOid(4242);
            EngineHost.Frame();
            Assert.Equal(Color.red, item.GetComponent<Image>().color);
        }

        [Fact]
        public void DespammedButtonIgnoresClicksUntilItsSoundEndsAndDisablerComesBack()
        {
            OpenBook(1, pageItems: page =>
            {
                GameObject go = Ui("Sfx", page, typeof(Button));
                UIPlaySFX sfx = Add<UIPlaySFX>(go, "audioClip", Clip("pop", 0.5f));
                go.GetComponent<Button>().onClick.AddPersistentListener(sfx, "OnButtonClick");
                Add<ButtonDespammer>(go, "EventOverrides", new List<ButtonDespammer.EventOverride>
                {
                    new ButtonDespammer.EventOverride(new ButtonDespammer.EventCapture(sfx, "OnButtonClick"), typeof(PlaySFXMonitor), sfx)
                });
            });
            // Single throws if no AudioSource, or more than one, has a name starting with Effect.
            AudioSource effects() => root.GetComponentsInChildren<AudioSource>().Single(a => a.name.StartsWith("Effect"));

            EventSystem.Click("Sfx");
            EngineHost.Frame();
            // This second click comes one frame into the 0.5-second sound and is ignored. After 40
            // frames, a third click plays again.
            EventSystem.Click("Sfx");
            Assert.Single(effects().PlayedClips);
            EngineHost.Frames(40);
            EventSystem.Click("Sfx");
            Assert.Equal(2, effects().PlayedClips.Count);

            GameObject other = Ui("Disabled", root, typeof(Button));
            Add<UIPlaySFX>(other).audioClip = Clip("long", 1f);
            ButtonDisabler disabler = Add<ButtonDisabler>(other, "MinimumDisableTime", 0.25f);
            EngineHost.Frame();
            // disableTime becomes 1, the length of the button's sound, rather than the 0.25
            // minimum. The button stays disabled after 30 frames and is enabled again within 60
            // more.
            Assert.Equal(1f, disabler.disableTime);
            EventSystem.Click("Disabled");
            Assert.False(other.GetComponent<Button>().enabled);
            EngineHost.Frames(30);
            Assert.False(other.GetComponent<Button>().enabled);
            Assert.True(EngineHost.RunUntil(() => other.GetComponent<Button>().enabled, 60));
        }
    }
}
