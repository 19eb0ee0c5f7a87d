// Stand-in for Unity's Transform placement: local position, rotation and scale, and world points through the parent chain.
namespace UnityEngine
{
    public partial class Transform
    {
        internal Vector3 mLocalPosition = Vector3.zero;
        internal Quaternion mLocalRotation = Quaternion.identity;
        internal Vector3 mLocalScale = Vector3.one;

        public Vector3 localPosition
        {
            get { return mLocalPosition; }
            set { mLocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return mLocalRotation; }
            set { mLocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return mLocalScale; }
            set { mLocalScale = value; }
        }

        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
            set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        /// <summary>
        /// Internal here, while Unity's Transform.rotation is public.
        /// </summary>
        internal Quaternion rotation
        {
            get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        // Scale in world space, ignoring rotation.
        private Vector3 WorldScale()
        {
            return mParent == null ? mLocalScale : Vector3.Scale(mParent.WorldScale(), mLocalScale);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = mLocalPosition + mLocalRotation * Vector3.Scale(mLocalScale, point);
            return mParent == null ? p : mParent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = mParent == null ? point : mParent.InverseTransformPoint(point);
            p = Quaternion.Inverse(mLocalRotation) * (p - mLocalPosition);
            return new Vector3(Divide(p.x, mLocalScale.x), Divide(p.y, mLocalScale.y), Divide(p.z, mLocalScale.z));
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
        {
            Quaternion turn = Quaternion.Euler(xAngle, yAngle, zAngle);
            if (relativeTo == Space.Self)
            {
                mLocalRotation = mLocalRotation * turn;
            }
            else
            {
                rotation = turn * rotation;
            }
        }

        // World placement saved before a parent change so that it can be kept.
        internal sealed class KeepWorld
        {
            internal Vector3 position;
            internal Quaternion rotation;
            internal Vector3 scale;
        }

        internal KeepWorld SaveWorld()
        {
            KeepWorld keep = new KeepWorld();
            keep.position = position;
            keep.rotation = rotation;
            keep.scale = WorldScale();
            return keep;
        }

        internal void RestoreWorld(KeepWorld keep)
        {
            position = keep.position;
            rotation = keep.rotation;
            Vector3 parentScale = mParent == null ? Vector3.one : mParent.WorldScale();
            mLocalScale = new Vector3(Divide(keep.scale.x, parentScale.x), Divide(keep.scale.y, parentScale.y), Divide(keep.scale.z, parentScale.z));
        }
    }

    // Stand-in for Unity's RectTransform: a UI transform with an anchored position, size and pivot.
    public sealed class RectTransform : Transform
    {
        internal Vector2 mSizeDelta = new Vector2(100f, 100f);
        internal Vector2 mPivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        public Vector2 anchoredPosition
        {
            // Here this is just the local x and y; in Unity it is measured from the anchors and
            // pivot, so the two differ there.
            get { return new Vector2(mLocalPosition.x, mLocalPosition.y); }
            set { mLocalPosition = new Vector3(value.x, value.y, mLocalPosition.z); }
        }

        public Vector2 sizeDelta
        {
            get { return mSizeDelta; }
            set { mSizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return mPivot; }
            set { mPivot = value; }
        }
    }
}
