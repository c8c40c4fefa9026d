// Stand-in for the CAD host's native MELTARA scene library: its value types (colour, float and int tuples).
public unsafe partial struct MELTARAColor
{
    public System.IntPtr Handle;

    public static MELTARAColor* create(MELTARAColor* other) { return create(GetR(other), GetG(other), GetB(other), GetA(other)); }
    public static MELTARAColor* create(float r, float g, float b, float a) { return MeltaraObjects.New<MELTARAColor>(new[] { r, g, b, a }); }
    public static void destroy(MELTARAColor* p) { MeltaraObjects.Free(p); }
    public static void Set(MELTARAColor* p, int i, float s) { MeltaraObjects.Get<float[]>(p)[i] = s; }
    public static void SetValue(MELTARAColor* p, float r, float g, float b, float a) { float[] v = MeltaraObjects.Get<float[]>(p); v[0] = r; v[1] = g; v[2] = b; v[3] = a; }
    public static float Get(MELTARAColor* p, int i) { return MeltaraObjects.Get<float[]>(p)[i]; }
    public static float GetR(MELTARAColor* p) { return Get(p, 0); }
    public static float GetG(MELTARAColor* p) { return Get(p, 1); }
    public static float GetB(MELTARAColor* p) { return Get(p, 2); }
    public static float GetA(MELTARAColor* p) { return Get(p, 3); }
}

public unsafe partial struct MELTARAFloat3
{
    public System.IntPtr Handle;

    public static MELTARAFloat3* create(MELTARAFloat3* other) { return create(GetX(other), GetY(other), GetZ(other)); }
    public static MELTARAFloat3* create(float x, float y, float z) { return MeltaraObjects.New<MELTARAFloat3>(new[] { x, y, z }); }
    public static void destroy(MELTARAFloat3* p) { MeltaraObjects.Free(p); }
    public static void SetValue(MELTARAFloat3* p, float x, float y, float z) { float[] v = MeltaraObjects.Get<float[]>(p); v[0] = x; v[1] = y; v[2] = z; }
    public static float GetX(MELTARAFloat3* p) { return MeltaraObjects.Get<float[]>(p)[0]; }
    public static float GetY(MELTARAFloat3* p) { return MeltaraObjects.Get<float[]>(p)[1]; }
    public static float GetZ(MELTARAFloat3* p) { return MeltaraObjects.Get<float[]>(p)[2]; }

    // Copies other's value into the allocated slot p.
    public static MELTARAFloat3* Assign(MELTARAFloat3* p, MELTARAFloat3* other)
    {
        return (MELTARAFloat3*)MeltaraObjects.Put(p, (float[])MeltaraObjects.Get<float[]>(other).Clone());
    }
}

public unsafe partial struct MELTARAFloat2
{
    public System.IntPtr Handle;

    public static MELTARAFloat2* create(MELTARAFloat2* other) { return create(GetX(other), GetY(other)); }
    public static MELTARAFloat2* create(float x, float y) { return MeltaraObjects.New<MELTARAFloat2>(new[] { x, y }); }
    public static void destroy(MELTARAFloat2* p) { MeltaraObjects.Free(p); }
    public static void SetValue(MELTARAFloat2* p, float x, float y) { float[] v = MeltaraObjects.Get<float[]>(p); v[0] = x; v[1] = y; }
    public static float GetX(MELTARAFloat2* p) { return MeltaraObjects.Get<float[]>(p)[0]; }
    public static float GetY(MELTARAFloat2* p) { return MeltaraObjects.Get<float[]>(p)[1]; }
}

public unsafe partial struct MELTARAInt3
{
    public System.IntPtr Handle;

    public static MELTARAInt3* create(MELTARAInt3* other) { return create(GetX(other), GetY(other), GetZ(other)); }
    public static MELTARAInt3* create(int x, int y, int z) { return MeltaraObjects.New<MELTARAInt3>(new[] { x, y, z }); }
    public static void destroy(MELTARAInt3* p) { MeltaraObjects.Free(p); }
    public static void Set(MELTARAInt3* p, int i, int s) { MeltaraObjects.Get<int[]>(p)[i] = s; }
    public static void SetValue(MELTARAInt3* p, int x, int y, int z) { int[] v = MeltaraObjects.Get<int[]>(p); v[0] = x; v[1] = y; v[2] = z; }
    public static int Get(MELTARAInt3* p, int i) { return MeltaraObjects.Get<int[]>(p)[i]; }
    public static int GetX(MELTARAInt3* p) { return Get(p, 0); }
    public static int GetY(MELTARAInt3* p) { return Get(p, 1); }
    public static int GetZ(MELTARAInt3* p) { return Get(p, 2); }
}

public unsafe partial struct MELTARAInt2
{
    public System.IntPtr Handle;

    public static MELTARAInt2* create(MELTARAInt2* other) { return create(GetX(other), GetY(other)); }
    public static MELTARAInt2* create(int x, int y) { return MeltaraObjects.New<MELTARAInt2>(new[] { x, y }); }
    public static void destroy(MELTARAInt2* p) { MeltaraObjects.Free(p); }
    public static void Set(MELTARAInt2* p, int i, int s) { MeltaraObjects.Get<int[]>(p)[i] = s; }
    public static void SetValue(MELTARAInt2* p, int x, int y) { int[] v = MeltaraObjects.Get<int[]>(p); v[0] = x; v[1] = y; }
    public static int Get(MELTARAInt2* p, int i) { return MeltaraObjects.Get<int[]>(p)[i]; }
    public static int GetX(MELTARAInt2* p) { return Get(p, 0); }
    public static int GetY(MELTARAInt2* p) { return Get(p, 1); }
}
