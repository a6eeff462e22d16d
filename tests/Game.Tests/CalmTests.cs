/*
 * Xunit tests on the EngineTest harness that advance the engine host frame by frame and check
 * three behaviours: a periodic message on a communicator channel, a script node run by an
 * executor, and an animator state entry that broadcasts on a named script channel. Each test
 * attaches its receiver before it creates or starts the code that sends, then advances simulated
 * time and asserts on what was collected.
 */
using System.Collections.Generic;
using CalmCentral;
using CalmScript;
using Example;
using ObteNex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CalmTests : EngineTest
    {
        /// <summary>
        /// Records each incoming message as one string, so a test can compare the whole delivery
        /// sequence at once; only the numeric overload includes the sender's name.
        /// </summary>
        private sealed class Listener : IComChannelListener
        {
            /// <summary>
            /// Filled in arrival order and never cleared, so later asserts also see earlier
            /// messages.
            /// </summary>
            public readonly List<string> Received = new List<string>();

            public void OnComMessageReceived(ComChannel channel, ComUser sender, int messageID, object[] args)
            {
                Received.Add(channel.Name + ":" + messageID + " from " + sender.Name);
            }

            public void OnComMessageReceived(ComChannel channel, ComUser sender, string messageName, object[] args)
            {
                Received.Add(channel.Name + ":" + messageName);
            }
        }

        [Fact]
        public void PreventDisplaySleepSendsMessageOneOnItsInterval()
        {
            Listener listener = new Listener();
            // Registered before the main menu is built, so nothing sent after the menu starts can
            // be missed.
            ComUser user = Communicator.RegisterUser("SleepPlugin", listener);
            Scenes.BuildMainMenu();
            // The frame count is rounded up so at least 9.5 simulated seconds pass; a step of 0.02
            // s, for example, gives 475 frames. Nothing may arrive by then, yet exactly one
            // message must arrive within the next second, so the first send is pinned between 9.5
            // and 10.5 seconds.
            EngineHost.Frames(Mathf.CeilToInt(9.5f / EngineHost.FrameStep));
            Assert.Empty(listener.Received);
            EngineHost.Frames(Mathf.CeilToInt(1f / EngineHost.FrameStep));
            Assert.Equal(new[] { "PreventSleep:1 from MainMenu:PreventDisplaySleep" }, listener.Received);

            // Another full interval passes after unregistering, and the count must stay at one, so
            // removing the user stops delivery.
            Communicator.UnregisterUser(user);
            EngineHost.Frames(Mathf.CeilToInt(10f / EngineHost.FrameStep));
            Assert.Single(listener.Received);
        }

        [Fact]
        public void ExecutorRunsANodeWithItsInputsAndReadsItsOutputs()
        {
            ScriptExecutor executor = Spawn<ScriptExecutor>("Graph");
            RayToSurfacePointNode node = new RayToSurfacePointNode();
            // The normal is deliberately not unit length. Position expects the point moved by
            // Offset along the normalized normal: (0,0,-4) becomes (0,0,-1), times 0.5 is
            // (0,0,-0.5), so z goes from 3 to 2.5.
            node.SetInput("RaycastHit", new RaycastHit { point = new Vector3(1f, 2f, 3f), normal = new Vector3(0f, 0f, -4f) });
            node.SetInput("Offset", 0.5f);
            executor.Execute(node);

            Assert.True(node.IsDone);
            Assert.True(new Vector3(1f, 2f, 2.5f) == (Vector3)node.GetOutput("Position"));
            // Rotation must carry Vector3.up onto the normalized normal.
            Assert.True(new Vector3(0f, 0f, -1f) == (Quaternion)node.GetOutput("Rotation") * Vector3.up);
        }

        [Fact]
        public void EnteringTheBookOpenedStateBroadcastsOnItsScriptChannel()
        {
            List<object[]> received = new List<object[]>();
            // Only BookOpened events are kept, so other traffic on the shared "Books" channel
            // cannot affect the counts.
            ScriptChannel.FindOrCreate("Books").EventReceived += (name, args) => { if (name == "BookOpened") { received.Add(args); } };
            bookOpenedBehaviour behaviour = ScriptableObject.CreateInstance<bookOpenedBehaviour>();
            behaviour.Channel = "Books";
            behaviour.Message = "BookOpened";
            Animator animator = Spawn<Animator>("Book", a =>
            {
                a.AddState("Closed");
                a.AddState("Open", 1f, behaviour);
                a.AddTransition("Closed", "Open", "open");
            });
            // Two frames in Closed without the trigger must send nothing, which shows the
            // broadcast comes from entering Open, not from the animator starting up.
            EngineHost.Frames(2);
            Assert.Empty(received);

            animator.SetTrigger("open");
            EngineHost.Frames(2);
            Assert.Single(received);
            // The first broadcast argument must be the animator that entered the state.
            Assert.Same(animator, received[0][0]);
        }
    }
}
