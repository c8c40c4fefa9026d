// Stand-in for the CAD host's native MELTARA scene library: an affine transform, a 3x3 linear part (row by row) and a
// translation; a point p goes to S·p + t.
using System;

public unsafe partial struct MELTARAAffineTransform
{
    public IntPtr Handle;

    private sealed class State
    {
        public float[] S = { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
        public double[] T = new double[3];
    }

    private static MELTARAAffineTransform* New(State state) { return MeltaraObjects.New<MELTARAAffineTransform>(state); }

    public static MELTARAAffineTransform* create() { return New(new State()); }

    public static MELTARAAffineTransform* create(float s00, float s01, float s02, float s10, float s11, float s12, float s20, float s21, float s22, float t1, float t2, float t3)
    {
        MELTARAAffineTransform* p = create();
        setValues(p, s00, s01, s02, s10, s11, s12, s20, s21, s22, t1, t2, t3);
        return p;
    }

    public static MELTARAAffineTransform* createIdentityTransform() { return create(); }

    // Rotation by wAngle radians about the axis (vx, vy, vz).
    public static MELTARAAffineTransform* createRotation(float wAngle, float vx, float vy, float vz)
    {
        return createRotationNScale(wAngle, vx, vy, vz, 1, 1, 1);
    }

    public static MELTARAAffineTransform* createScale(float scalex, float scaley, float scalez)
    {
        return New(new State { S = new[] { scalex, 0, 0, 0, scaley, 0, 0, 0, scalez } });
    }

    public static MELTARAAffineTransform* createTranslate(double tx, double ty, double tz)
    {
        return New(new State { T = new[] { tx, ty, tz } });
    }

    // Scales, then rotates.
    public static MELTARAAffineTransform* createRotationNScale(float wAngle, float vx, float vy, float vz, float scalex, float scaley, float scalez)
    {
        double n = Math.Sqrt(vx * vx + vy * vy + vz * vz), x = vx / n, y = vy / n, z = vz / n;
        double c = Math.Cos(wAngle), s = Math.Sin(wAngle), k = 1 - c;
        double[] r = { c + x * x * k, x * y * k - z * s, x * z * k + y * s,
                       y * x * k + z * s, c + y * y * k, y * z * k - x * s,
                       z * x * k - y * s, z * y * k + x * s, c + z * z * k };
        float[] scale = { scalex, scaley, scalez };
        State state = new State();
        for (int i = 0; i < 9; i++)
            state.S[i] = (float)(r[i] * scale[i % 3]);
        return New(state);
    }

    public static MELTARAAffineTransform* createTransform(float wAngle, float vx, float vy, float vz, float scalex, float scaley, float scalez, double tx, double ty, double tz)
    {
        MELTARAAffineTransform* p = createRotationNScale(wAngle, vx, vy, vz, scalex, scaley, scalez);
        MeltaraObjects.Get<State>(p).T = new[] { tx, ty, tz };
        return p;
    }

    // Sets a to a·b (b applied first) and returns a new transform holding that product.
    public static MELTARAAffineTransform* mult(MELTARAAffineTransform* a, MELTARAAffineTransform* b)
    {
        State x = MeltaraObjects.Get<State>(a), y = MeltaraObjects.Get<State>(b), r = new State();
        for (int i = 0; i < 3; i++)
        {
            r.T[i] = x.T[i];
            for (int j = 0; j < 3; j++)
            {
                r.S[i * 3 + j] = x.S[i * 3] * y.S[j] + x.S[i * 3 + 1] * y.S[3 + j] + x.S[i * 3 + 2] * y.S[6 + j];
                r.T[i] += x.S[i * 3 + j] * y.T[j];
            }
        }
        x.S = (float[])r.S.Clone();
        x.T = (double[])r.T.Clone();
        return New(r);
    }

    public static void destroy(MELTARAAffineTransform* p) { MeltaraObjects.Free(p); }

    public static void setValues(MELTARAAffineTransform* p, float s00, float s01, float s02, float s10, float s11, float s12, float s20, float s21, float s22, double t1, double t2, double t3)
    {
        State state = MeltaraObjects.Get<State>(p);
        state.S = new[] { s00, s01, s02, s10, s11, s12, s20, s21, s22 };
        state.T = new[] { t1, t2, t3 };
    }

    public static void getValues(MELTARAAffineTransform* p, float* s00, float* s01, float* s02, float* s10, float* s11, float* s12, float* s20, float* s21, float* s22, double* t1, double* t2, double* t3)
    {
        State state = MeltaraObjects.Get<State>(p);
        float*[] s = { s00, s01, s02, s10, s11, s12, s20, s21, s22 };
        for (int i = 0; i < 9; i++)
            *s[i] = state.S[i];
        *t1 = state.T[0];
        *t2 = state.T[1];
        *t3 = state.T[2];
    }

    // A new transform with the same values.
    internal static MELTARAAffineTransform* Copy(MELTARAAffineTransform* p)
    {
        State state = null == p ? new State() : MeltaraObjects.Get<State>(p);
        return New(new State { S = (float[])state.S.Clone(), T = (double[])state.T.Clone() });
    }
}
