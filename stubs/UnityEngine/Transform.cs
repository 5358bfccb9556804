// Stand-in for UnityEngine's Transform (Unity engine), written for this project: hierarchy and local/world position, rotation and scale.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 _localPosition;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;
        Vector3? _eulerHint;

        internal Transform()
        {
        }

        internal virtual void CopyLocalFrom(Transform other)
        {
            _localPosition = other._localPosition;
            _localRotation = other._localRotation;
            _localScale = other._localScale;
            _eulerHint = other._eulerHint;
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws the list's ArgumentOutOfRangeException here; Unity
            // throws a UnityException instead.
            return children[index];
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>
        /// Internal here, while Unity's SetParent(parent, worldPositionStays) overload is public.
        /// </summary>
        internal void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform)
            {
                return;
            }
            for (Transform p = newParent; p != null; p = p.parentTransform)
            {
                if (p == this)
                {
                    Engine.Log(LogType.Error, "Cannot make '" + name + "' a child of its own descendant.");
                    return;
                }
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (gameObject != null)
            {
                Engine.Refresh(gameObject);
            }
        }

        public void SetAsLastSibling()
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform.children.Add(this);
            }
        }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null)
            {
                return;
            }
            List<Transform> list = parentTransform.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        // Path of child names "a/b/c"; inactive children are found too.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children)
                {
                    if (c.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set
            {
                _localRotation = value;
                _eulerHint = null;
            }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return _eulerHint ?? Rotation.ToEuler(Rotation.FromQuaternion(_localRotation)); }
            set
            {
                _localRotation = Rotation.ToQuaternion(Rotation.FromEuler(value));
                _eulerHint = value;
            }
        }

        /// <summary>
        /// Multiplies the local scales axis by axis up the chain and ignores rotation, unlike
        /// Unity, which derives lossyScale from the full world matrix. The two give different
        /// results when a rotated parent has non-uniform scale. The property is also internal here,
        /// while Unity's is public.
        /// </summary>
        internal Vector3 lossyScale
        {
            get
            {
                Vector3 s = _localScale;
                for (Transform p = parentTransform; p != null; p = p.parentTransform)
                {
                    s = new Vector3(s.x * p._localScale.x, s.y * p._localScale.y, s.z * p._localScale.z);
                }
                return s;
            }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? _localPosition : parentTransform.TransformPoint(_localPosition); }
            set { _localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        internal double[] WorldMatrix()
        {
            double[] m = Rotation.FromQuaternion(_localRotation);
            return parentTransform == null ? m : Rotation.Multiply(parentTransform.WorldMatrix(), m);
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? _localRotation : Rotation.ToQuaternion(WorldMatrix()); }
            set
            {
                if (parentTransform == null)
                {
                    localRotation = value;
                    return;
                }
                double[] inv = Rotation.Transpose(parentTransform.WorldMatrix());
                localRotation = Rotation.ToQuaternion(Rotation.Multiply(inv, Rotation.FromQuaternion(value)));
            }
        }

        public Vector3 eulerAngles
        {
            get { return parentTransform == null ? localEulerAngles : Rotation.ToEuler(WorldMatrix()); }
            set { rotation = Rotation.ToQuaternion(Rotation.FromEuler(value)); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = Rotation.ToQuaternion(Rotation.FromTo(Vector3.right, value)); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Rotation.ToQuaternion(Rotation.FromTo(Vector3.up, value)); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            // The setter turns by the shortest rotation from world forward to the value, so the
            // roll is left to that rotation; Unity's setter uses Quaternion.LookRotation(value),
            // which keeps up toward world up.
            set { rotation = Rotation.ToQuaternion(Rotation.FromTo(Vector3.forward, value)); }
        }

        // Moves along the object's own axes.
        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 scaled = new Vector3(p.x * _localScale.x, p.y * _localScale.y, p.z * _localScale.z);
            Vector3 local = _localRotation * scaled + _localPosition;
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentTransform != null)
            {
                p = parentTransform.InverseTransformPoint(p);
            }
            Vector3 d = Rotation.Apply(Rotation.Transpose(Rotation.FromQuaternion(_localRotation)), p - _localPosition);
            return new Vector3(Div(d.x, _localScale.x), Div(d.y, _localScale.y), Div(d.z, _localScale.z));
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }
    }

    // Rotation helpers on 3x3 matrices (row-major doubles), built only from Quaternion's AngleAxis and q * v.
    internal static class Rotation
    {
        internal static double[] FromQuaternion(Quaternion q)
        {
            Vector3 c0 = q * Vector3.right;
            Vector3 c1 = q * Vector3.up;
            Vector3 c2 = q * Vector3.forward;
            return new double[] { c0.x, c1.x, c2.x, c0.y, c1.y, c2.y, c0.z, c1.z, c2.z };
        }

        internal static Quaternion ToQuaternion(double[] m)
        {
            double cos = Math.Max(-1.0, Math.Min(1.0, (m[0] + m[4] + m[8] - 1.0) / 2.0));
            double angle = Math.Acos(cos);
            if (angle < 1e-7)
            {
                return Quaternion.identity;
            }
            double x, y, z;
            if (Math.PI - angle > 1e-4)
            {
                x = m[7] - m[5];
                y = m[2] - m[6];
                z = m[3] - m[1];
            }
            else
            {
                // Half turn: the axis comes from the diagonal, signs from the off-diagonal terms.
                x = Math.Sqrt(Math.Max(0.0, (m[0] + 1.0) / 2.0));
                y = Math.Sqrt(Math.Max(0.0, (m[4] + 1.0) / 2.0));
                z = Math.Sqrt(Math.Max(0.0, (m[8] + 1.0) / 2.0));
                if (x >= y && x >= z)
                {
                    y = Math.Sign(m[1] + m[3]) * y;
                    z = Math.Sign(m[2] + m[6]) * z;
                }
                else if (y >= z)
                {
                    x = Math.Sign(m[1] + m[3]) * x;
                    z = Math.Sign(m[5] + m[7]) * z;
                }
                else
                {
                    x = Math.Sign(m[2] + m[6]) * x;
                    y = Math.Sign(m[5] + m[7]) * y;
                }
            }
            double len = Math.Sqrt(x * x + y * y + z * z);
            return Quaternion.AngleAxis((float)(angle * 180.0 / Math.PI), new Vector3((float)(x / len), (float)(y / len), (float)(z / len)));
        }

        // Unity's order: z around Z, then x around X, then y around Y (R = Ry * Rx * Rz).
        internal static double[] FromEuler(Vector3 e)
        {
            double x = e.x * Math.PI / 180.0, y = e.y * Math.PI / 180.0, z = e.z * Math.PI / 180.0;
            double cx = Math.Cos(x), sx = Math.Sin(x), cy = Math.Cos(y), sy = Math.Sin(y), cz = Math.Cos(z), sz = Math.Sin(z);
            return new double[]
            {
                cy * cz + sy * sx * sz, -cy * sz + sy * sx * cz, sy * cx,
                cx * sz, cx * cz, -sx,
                -sy * cz + cy * sx * sz, sy * sz + cy * sx * cz, cy * cx
            };
        }

        internal static Vector3 ToEuler(double[] m)
        {
            double sx = Math.Max(-1.0, Math.Min(1.0, -m[5]));
            double x = Math.Asin(sx);
            double y, z;
            if (Math.Abs(sx) < 0.9999999)
            {
                y = Math.Atan2(m[2], m[8]);
                z = Math.Atan2(m[3], m[4]);
            }
            else
            {
                y = Math.Atan2(-m[6], m[0]);
                z = 0.0;
            }
            return new Vector3(Degrees(x), Degrees(y), Degrees(z));
        }

        static float Degrees(double radians)
        {
            double d = radians * 180.0 / Math.PI;
            d = d % 360.0;
            if (d < 0.0)
            {
                d += 360.0;
            }
            if (d > 359.9999)
            {
                d = 0.0;
            }
            return (float)(d + 0.0);
        }

        // The shortest rotation turning direction a into direction b.
        internal static double[] FromTo(Vector3 a, Vector3 b)
        {
            double bl = Math.Sqrt(b.x * b.x + b.y * b.y + b.z * b.z);
            if (bl < 1e-9)
            {
                return FromEuler(Vector3.zero);
            }
            double bx = b.x / bl, by = b.y / bl, bz = b.z / bl;
            double ax = a.x, ay = a.y, az = a.z;
            double cx = ay * bz - az * by, cy = az * bx - ax * bz, cz = ax * by - ay * bx;
            double dot = ax * bx + ay * by + az * bz;
            double s = Math.Sqrt(cx * cx + cy * cy + cz * cz);
            if (s < 1e-9)
            {
                if (dot > 0)
                {
                    return FromEuler(Vector3.zero);
                }
                // Opposite directions: half turn about an axis perpendicular to a, the z axis when it is one (2D).
                double al = Math.Sqrt(ax * ax + ay * ay + az * az);
                Vector3 axis = Math.Abs(az / al) < 0.9
                    ? new Vector3((float)(-az * ax / (al * al)), (float)(-az * ay / (al * al)), (float)(1.0 - az * az / (al * al)))
                    : new Vector3((float)(1.0 - ax * ax / (al * al)), (float)(-ax * ay / (al * al)), (float)(-ax * az / (al * al)));
                return FromQuaternion(Quaternion.AngleAxis(180f, axis));
            }
            double angle = Math.Atan2(s, dot) * 180.0 / Math.PI;
            return FromQuaternion(Quaternion.AngleAxis((float)angle, new Vector3((float)(cx / s), (float)(cy / s), (float)(cz / s))));
        }

        internal static double[] Multiply(double[] a, double[] b)
        {
            var r = new double[9];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    r[i * 3 + j] = a[i * 3] * b[j] + a[i * 3 + 1] * b[3 + j] + a[i * 3 + 2] * b[6 + j];
                }
            }
            return r;
        }

        internal static double[] Transpose(double[] m)
        {
            return new double[] { m[0], m[3], m[6], m[1], m[4], m[7], m[2], m[5], m[8] };
        }

        internal static Vector3 Apply(double[] m, Vector3 v)
        {
            return new Vector3(
                (float)(m[0] * v.x + m[1] * v.y + m[2] * v.z),
                (float)(m[3] * v.x + m[4] * v.y + m[5] * v.z),
                (float)(m[6] * v.x + m[7] * v.y + m[8] * v.z));
        }
    }
}
