// Stand-in for Vuforia: UserDefinedTargetBuildingBehaviour, IUserDefinedTargetEventHandler and ImageTargetBuilder
// (+FrameQuality). Vuforia is ready at once (a handler is told OnInitialized when it registers); scanning sees a good
// camera frame (FRAME_QUALITY_HIGH), and building a target while scanning hands its handlers a new TrackableSource.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface IUserDefinedTargetEventHandler
    {
        void OnInitialized();
        void OnFrameQualityChanged(ImageTargetBuilder.FrameQuality frameQuality);
        void OnNewTrackableSource(TrackableSource trackableSource);
    }

    public abstract class ImageTargetBuilder
    {
        public enum FrameQuality
        {
            FRAME_QUALITY_NONE = -1,
            FRAME_QUALITY_MEDIUM = 1,
            FRAME_QUALITY_HIGH = 2
        }
    }

    public class UserDefinedTargetBuildingBehaviour : MonoBehaviour
    {
        private readonly List<IUserDefinedTargetEventHandler> m_Handlers = new List<IUserDefinedTargetEventHandler>();
        private ImageTargetBuilder.FrameQuality m_FrameQuality = ImageTargetBuilder.FrameQuality.FRAME_QUALITY_NONE;
        private bool m_Scanning;

        public void RegisterEventHandler(IUserDefinedTargetEventHandler eventHandler)
        {
            if (eventHandler == null || m_Handlers.Contains(eventHandler))
            {
                return;
            }
            m_Handlers.Add(eventHandler);
            eventHandler.OnInitialized();
        }

        public void StartScanning()
        {
            Debug.Log("Vuforia: UserDefinedTargetBuildingBehaviour.StartScanning");
            m_Scanning = true;
            SetFrameQuality(ImageTargetBuilder.FrameQuality.FRAME_QUALITY_HIGH);
        }

        public bool BuildNewTarget(string targetName, float sceneSizeWidth)
        {
            Debug.Log("Vuforia: BuildNewTarget '" + targetName + "' width " + sceneSizeWidth);
            if (!m_Scanning || m_FrameQuality < ImageTargetBuilder.FrameQuality.FRAME_QUALITY_MEDIUM)
            {
                Debug.LogWarning("Vuforia: no good camera frame to build a target from (start scanning first)");
                return false;
            }
            // Handlers hear of the new source within this call; Vuforia's behaviour tells them
            // from a later Update, once the build has finished.
            TrackableSource source = new TrackableSource(targetName, sceneSizeWidth);
            foreach (IUserDefinedTargetEventHandler handler in m_Handlers.ToArray())
            {
                handler.OnNewTrackableSource(source);
            }
            return true;
        }

        private void SetFrameQuality(ImageTargetBuilder.FrameQuality quality)
        {
            if (m_FrameQuality == quality)
            {
                return;
            }
            m_FrameQuality = quality;
            foreach (IUserDefinedTargetEventHandler handler in m_Handlers.ToArray())
            {
                handler.OnFrameQualityChanged(quality);
            }
        }
    }
}
