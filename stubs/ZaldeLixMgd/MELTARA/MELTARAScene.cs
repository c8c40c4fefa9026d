// Stand-in for the CAD host's native MELTARA scene library: line sets, camera, material and packages.
using System;
using System.Collections.Generic;

public unsafe partial struct MELTARALineSet
{
    public IntPtr Handle;

    private sealed class State
    {
        public readonly string GeometryId = MeltaraObjects.NewId("G");
        public readonly List<IntPtr> Vertices = new List<IntPtr>();
        public readonly List<uint[]> Lines = new List<uint[]>();
    }

    public static MELTARALineSet* create() { return MeltaraObjects.New<MELTARALineSet>(new State()); }

    public static void destroy(MELTARALineSet* p)
    {
        MeltaraObjects.Get<State>(p).Vertices.ForEach(v => MELTARAFloat3.destroy((MELTARAFloat3*)v));
        MeltaraObjects.Free(p);
    }

    public static sbyte* getGeometryId(MELTARALineSet* p) { return MeltaraObjects.Text(MeltaraObjects.Get<State>(p).GeometryId); }
    public static int getVerticeCount(MELTARALineSet* p) { return MeltaraObjects.Get<State>(p).Vertices.Count; }
    public static MELTARAFloat3* getVertice(MELTARALineSet* p, int index) { return (MELTARAFloat3*)MeltaraObjects.Get<State>(p).Vertices[index]; }
    public static void addVertice(MELTARALineSet* p, MELTARAFloat3* v) { MeltaraObjects.Get<State>(p).Vertices.Add((IntPtr)MELTARAFloat3.create(v)); }
    public static int getLineCount(MELTARALineSet* p) { return MeltaraObjects.Get<State>(p).Lines.Count; }
    public static void addLine(MELTARALineSet* p, uint i1, uint i2) { MeltaraObjects.Get<State>(p).Lines.Add(new[] { i1, i2 }); }
}

public unsafe partial struct MELTARACamera
{
    public IntPtr Handle;

    public enum Projection { PR_Perspective, PR_Orthographic }

    private sealed class State
    {
        public Projection Projection;
        public MELTARAFloat3* Eye = MELTARAFloat3.create(0, 0, 1), Target = MELTARAFloat3.create(0, 0, 0), Up = MELTARAFloat3.create(0, 1, 0);
        public float AspectRatio = 1, FOV, OrthoHeight = 1;
    }

    public static MELTARACamera* create(Projection projection) { return MeltaraObjects.New<MELTARACamera>(new State { Projection = projection }); }

    public static void destroy(MELTARACamera* p)
    {
        State state = MeltaraObjects.Get<State>(p);
        MELTARAFloat3.destroy(state.Eye);
        MELTARAFloat3.destroy(state.Target);
        MELTARAFloat3.destroy(state.Up);
        MeltaraObjects.Free(p);
    }

    private static void Set(MELTARAFloat3* into, MELTARAFloat3* v) { MELTARAFloat3.SetValue(into, MELTARAFloat3.GetX(v), MELTARAFloat3.GetY(v), MELTARAFloat3.GetZ(v)); }

    public static void setCameraPosition(MELTARACamera* p, MELTARAFloat3* v) { Set(MeltaraObjects.Get<State>(p).Eye, v); }
    public static MELTARAFloat3* getCameraPosition(MELTARACamera* p) { return MeltaraObjects.Get<State>(p).Eye; }
    public static void setTargetPosition(MELTARACamera* p, MELTARAFloat3* v) { Set(MeltaraObjects.Get<State>(p).Target, v); }
    public static MELTARAFloat3* getTargetPosition(MELTARACamera* p) { return MeltaraObjects.Get<State>(p).Target; }
    public static void setUpDirection(MELTARACamera* p, MELTARAFloat3* v) { Set(MeltaraObjects.Get<State>(p).Up, v); }
    public static MELTARAFloat3* getUpDirection(MELTARACamera* p) { return MeltaraObjects.Get<State>(p).Up; }
    public static void setAspectRatio(MELTARACamera* p, float value) { MeltaraObjects.Get<State>(p).AspectRatio = value; }
    public static float getAspectRatio(MELTARACamera* p) { return MeltaraObjects.Get<State>(p).AspectRatio; }
    public static void setFOV(MELTARACamera* p, float value) { MeltaraObjects.Get<State>(p).FOV = value; }
    public static float getFOV(MELTARACamera* p) { return MeltaraObjects.Get<State>(p).FOV; }
    public static void setProjection(MELTARACamera* p, Projection value) { MeltaraObjects.Get<State>(p).Projection = value; }
    public static Projection getProjection(MELTARACamera* p) { return MeltaraObjects.Get<State>(p).Projection; }
    public static void setOrthoHeight(MELTARACamera* p, float value) { MeltaraObjects.Get<State>(p).OrthoHeight = value; }
    public static float getOrthoHeight(MELTARACamera* p) { return MeltaraObjects.Get<State>(p).OrthoHeight; }
}

public unsafe partial struct MELTARAMaterial
{
    public IntPtr Handle;

    public enum TexType { Ambient, Diffuse, Specular, Emissive }

    // A texture channel; it begins with its colour, so a pointer to it also reads as a MELTARAColor.
    public partial struct TextureData
    {
        public IntPtr Color;
    }

    private sealed class State
    {
        public string Id = MeltaraObjects.NewId("T"), Name = "";
        public bool BackfaceCull;
        public float Transparency, SpecularPower;
        public TextureData*[] Textures = new TextureData*[4];
        public float[][] TextureTransforms = new float[4][];
    }

    public static MELTARAMaterial* create()
    {
        State state = new State();
        for (int i = 0; i < 4; i++)
        {
            state.Textures[i] = (TextureData*)MELTARAColor.create(0, 0, 0, 1);
            state.TextureTransforms[i] = new float[] { 1, 1, 0, 0, 0 };
        }
        return MeltaraObjects.New<MELTARAMaterial>(state);
    }

    // A copy of other, under the same id.
    public static MELTARAMaterial* create(MELTARAMaterial* other)
    {
        State from = MeltaraObjects.Get<State>(other);
        MELTARAMaterial* p = create();
        State to = MeltaraObjects.Get<State>(p);
        to.Id = from.Id;
        to.Name = from.Name;
        to.BackfaceCull = from.BackfaceCull;
        to.Transparency = from.Transparency;
        to.SpecularPower = from.SpecularPower;
        for (int i = 0; i < 4; i++)
        {
            setColor(p, (TexType)i, (MELTARAColor*)from.Textures[i]);
            to.TextureTransforms[i] = (float[])from.TextureTransforms[i].Clone();
        }
        return p;
    }

    public static void destroy(MELTARAMaterial* p)
    {
        foreach (TextureData* texture in MeltaraObjects.Get<State>(p).Textures)
            MELTARAColor.destroy((MELTARAColor*)texture);
        MeltaraObjects.Free(p);
    }

    // Same id and same values.
    public static bool isSameAs(MELTARAMaterial* p, MELTARAMaterial* other)
    {
        State a = MeltaraObjects.Get<State>(p), b = MeltaraObjects.Get<State>(other);
        bool same = a.Id == b.Id && a.Name == b.Name && a.BackfaceCull == b.BackfaceCull && a.Transparency == b.Transparency && a.SpecularPower == b.SpecularPower;
        for (int i = 0; i < 4 && same; i++)
            for (int j = 0; j < 4; j++)
                same &= MELTARAColor.Get((MELTARAColor*)a.Textures[i], j) == MELTARAColor.Get((MELTARAColor*)b.Textures[i], j);
        return same;
    }

    public static sbyte* getId(MELTARAMaterial* p) { return MeltaraObjects.Text(MeltaraObjects.Get<State>(p).Id); }
    public static sbyte* getName(MELTARAMaterial* p) { return MeltaraObjects.Text(MeltaraObjects.Get<State>(p).Name); }
    public static bool getBackfaceCull(MELTARAMaterial* p) { return MeltaraObjects.Get<State>(p).BackfaceCull; }
    public static void setBackfaceCull(MELTARAMaterial* p, bool value) { MeltaraObjects.Get<State>(p).BackfaceCull = value; }
    public static float getTransparency(MELTARAMaterial* p) { return MeltaraObjects.Get<State>(p).Transparency; }
    public static void setTransparency(MELTARAMaterial* p, float value) { MeltaraObjects.Get<State>(p).Transparency = value; }
    public static float getSpecularPower(MELTARAMaterial* p) { return MeltaraObjects.Get<State>(p).SpecularPower; }
    public static void setSpecularPower(MELTARAMaterial* p, float value) { MeltaraObjects.Get<State>(p).SpecularPower = value; }
    public static TextureData* getColor(MELTARAMaterial* p, TexType type) { return MeltaraObjects.Get<State>(p).Textures[(int)type]; }

    public static void setColor(MELTARAMaterial* p, TexType type, MELTARAColor* color)
    {
        MELTARAColor.SetValue((MELTARAColor*)getColor(p, type), MELTARAColor.GetR(color), MELTARAColor.GetG(color), MELTARAColor.GetB(color), MELTARAColor.GetA(color));
    }

    public static bool getTextureTransform(MELTARAMaterial* p, TexType type, float* scaleU, float* scaleV, float* offsetU, float* offsetV, float* angleW)
    {
        float[] t = MeltaraObjects.Get<State>(p).TextureTransforms[(int)type];
        *scaleU = t[0];
        *scaleV = t[1];
        *offsetU = t[2];
        *offsetV = t[3];
        *angleW = t[4];
        return true;
    }

    public static void setTextureTransform(MELTARAMaterial* p, TexType type, float scaleU, float scaleV, float offsetU, float offsetV, float angleW)
    {
        MeltaraObjects.Get<State>(p).TextureTransforms[(int)type] = new[] { scaleU, scaleV, offsetU, offsetV, angleW };
    }
}

// A package of viewable files: the seed file it starts from and the user's file.
public unsafe partial struct MELTARAViewablePackage
{
    public IntPtr Handle;

    internal sealed class State
    {
        public string SeedFile = "", UserFile = "";
    }

    public static sbyte* getSeedFile(MELTARAViewablePackage* p) { return MeltaraObjects.Text(MeltaraObjects.Get<State>(p).SeedFile); }
    public static sbyte* getUserFile(MELTARAViewablePackage* p) { return MeltaraObjects.Text(MeltaraObjects.Get<State>(p).UserFile); }
}

public unsafe partial struct MELTARADocPackage
{
    public IntPtr Handle;

    public static MELTARADocPackage* create() { return MeltaraObjects.New<MELTARADocPackage>(new MELTARAViewablePackage.State()); }
    public static void destroy(MELTARADocPackage* p) { MeltaraObjects.Free(p); }
}
