// Stand-in for UnityEngine.AsyncOperation and ResourceRequest (Unity engine), for building and running the game off-engine.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        volatile bool doneFlag;
        float progressValue;

        internal AsyncOperation()
        {
            allowSceneActivation = true;
        }

        public bool isDone
        {
            get { return doneFlag; }
        }

        public float progress
        {
            get { return doneFlag ? 1f : progressValue; }
        }

        public bool allowSceneActivation { get; set; }

        internal void SetProgress(float value)
        {
            progressValue = value;
        }

        internal void MarkDone()
        {
            doneFlag = true;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal string path;
        internal Type type;
        internal Object loaded;

        public Object asset
        {
            get { return loaded; }
        }
    }
}
