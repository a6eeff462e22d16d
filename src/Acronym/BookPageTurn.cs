/*
 * Times a page turn and owns at most one render texture, made for one client's camera at a time. A
 * turn starts through TurnForward or TurnBackward, Update adds frame time until the duration
 * passes, then IsTurning clears and the finish callback runs once. BookLoader polls IsTurning to
 * know when it may remove the pages' textures.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Acronym
{
    /// <summary>
    /// Turns a page: the page's camera renders into a texture of the page's size, which is curled
    /// forward or back over the duration.
    /// </summary>
    public class BookPageTurn : MonoBehaviour
    {
        private RenderTexture renderTexture;
        private IRenderTextureClient client;
        private UnityAction onFinished;
        private float duration;
        private float elapsed;
        private bool forward;

        public bool IsTurning { get; private set; }

        public void CreateRenderTexture(IRenderTextureClient textureClient)
        {
            // Frees the previous client's texture first, so only one texture exists at a time.
            ReleaseRenderTexture(client);
            client = textureClient;
            renderTexture = new RenderTexture(textureClient.Width, textureClient.Height, 24);
            renderTexture.Create();
            textureClient.Camera.targetTexture = renderTexture;
            // Renders once right away so the texture holds the page before the turn begins.
            textureClient.Camera.Render();
        }

        public void ReleaseRenderTexture(IRenderTextureClient textureClient)
        {
            // Only the client that owns the texture can release it; a stale or different client is
            // ignored.
            if (textureClient == null || textureClient != client || renderTexture == null)
            {
                return;
            }
            // The camera is detached before the texture is destroyed.
            textureClient.Camera.targetTexture = null;
            renderTexture.Release();
            Destroy(renderTexture);
            renderTexture = null;
            client = null;
        }

        public void TurnForward(float turnDuration, UnityAction onTurnFinished)
        {
            StartTurn(true, turnDuration, onTurnFinished);
        }

        public void TurnBackward(float turnDuration, UnityAction onTurnFinished)
        {
            StartTurn(false, turnDuration, onTurnFinished);
        }

        private void StartTurn(bool turnForward, float turnDuration, UnityAction onTurnFinished)
        {
            forward = turnForward;
            duration = turnDuration;
            elapsed = 0f;
            onFinished = onTurnFinished;
            IsTurning = true;
        }

        private void Update()
        {
            if (!IsTurning)
            {
                return;
            }

            elapsed += Time.deltaTime;
            // A duration of zero or less finishes on the next Update; 0.5 seconds at 60 frames a
            // second takes about 30 frames.
            if (elapsed >= duration)
            {
                IsTurning = false;
                // The field is cleared before the call, so a callback that starts another turn
                // keeps its own callback.
                UnityAction callback = onFinished;
                onFinished = null;
                if (callback != null)
                {
                    callback();
                }
            }
        }
    }
}
