using System;
using System.Collections.Generic;
using System.Reflection;
using EvnoTec.ZaldeLix.Runtime;
using EvnoTec.ZaldeLix.Geometry;

namespace EvnoTec.ZaldeLix.BoundaryRepresentation {
  /// <summary>
  /// Mass properties with no public constructor or setters. The fields are internal and filled
  /// inside this assembly, and each public property returns its field unchanged.
  /// </summary>
  [Wrapper("ZcBrMassProps")]
  public struct MassProperties {
    internal double volume;
    internal double mass;
    internal Point3d centroid;
    internal Vector3d radiiGyration;
    internal Vector3d momInertia;
    internal Vector3d prodInertia;
    internal Vector3d prinMoments;
    /// <summary>
    /// Copying the struct copies only this array reference, so all copies share one array. In
    /// default(MassProperties) it is null.
    /// </summary>
    internal Vector3d[] prinAxes;
    /// <summary>
    /// Volume.
    /// </summary>
    public double Volume {
      get {
        return volume;
      }
    }
    /// <summary>
    /// Mass.
    /// </summary>
    public double Mass {
      get {
        return mass;
      }
    }
    /// <summary>
    /// Centroid.
    /// </summary>
    public Point3d Centroid {
      get {
        return centroid;
      }
    }
    /// <summary>
    /// Moments of Intertia
    /// </summary>
    public Vector3d MomentsOfIntertia {
      get {
        return momInertia;
      }
    }
    /// <summary>
    /// Products of Intertia.
    /// </summary>
    public Vector3d ProductsOfIntertia {
      get {
        return prodInertia;
      }
    }
    /// <summary>
    /// Principal Moments.
    /// </summary>
    public Vector3d PrincipalMoments {
      get {
        return prinMoments;
      }
    }
    /// <summary>
    ///Principal Axes[0..2].
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("PrincipalAxes")]
    public Vector3d this[int index] {
      get {
        // The index goes straight to the array. Outside its bounds it throws
        // IndexOutOfRangeException, and on a default value, where prinAxes is null, it throws
        // NullReferenceException. IndexerName exposes this indexer to other .NET languages as
        // PrincipalAxes.
        return prinAxes[index];
      }
    }
    /// <summary>
    /// Radii of Gyration
    /// </summary>
    public Vector3d RadiiOfGyration {
      get {
        return radiiGyration;
      }
    }
  }

  /// <summary>
  /// This class represents a ZcBrEntity object.
  /// </summary>
  [EvnoTec.ZaldeLix.Runtime.Wrapper("ZcBrEntity")]
  public abstract class BrepEntity : RXObject {

    /// <summary>
    /// Common base of the topological wrappers. The pointer and autoDelete flag pass to RXObject
    /// unchanged, and subclasses only reinterpret that same pointer as their own native type.
    /// </summary>
    internal BrepEntity(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) {
    }
    internal unsafe ZcBrEntity* GetUnmanagedObject() {
      if(this == null)
        return null;
      // Returns the base-typed view of UnmanagedObject. Each sealed subclass hides this method
      // with one that casts the same address to its own type, and the static type of the reference
      // decides which one runs.
      return (ZcBrEntity*)this.UnmanagedObject.ToPointer();
    }
    public override int GetHashCode() {
      // Hashing is left entirely to RXObject here, unlike Hit, which hashes the native address
      // itself.
      return base.GetHashCode();
    }


    /// <summary>
    /// Indicates if the BREP has been changed.
    /// </summary>
    public unsafe bool IsBrepChanged {
      get {
        // Native code is asked on every read and the wrapper caches nothing, so two reads can
        // differ.
        return Module.BrepEntityBrepChanged(GetUnmanagedObject());
      }
    }

    /// <summary>
    /// The BoundBlock for this Brep.
    /// </summary>
    public unsafe EvnoTec.ZaldeLix.Geometry.BoundBlock3d BoundBlock {
      get {
        // Every read builds a new BoundBlock3d, and the native call writes into that object's own
        // unmanaged storage. Each caller therefore gets a separate object that later reads do not
        // touch.
        EvnoTec.ZaldeLix.Geometry.BoundBlock3d ret = new EvnoTec.ZaldeLix.Geometry.BoundBlock3d();
        Interop.Check(Module.BrepEntityGetBoundBlock(GetUnmanagedObject(), (ZcGeBoundBlock3d*)ret.UnmanagedObject.ToPointer()));
        return ret;
      }
    }
  }

  /// <summary>
  /// This class represents the root entity of a BREP.
  /// </summary>
  [EvnoTec.ZaldeLix.Runtime.Wrapper("ZcBrBrep")]
  public sealed class Brep : BrepEntity {
    internal unsafe ZcBrBrep* GetUnmanagedObject() {
      if(this == null)
        return null;
      // Same address as BrepEntity.GetUnmanagedObject, viewed as a ZcBrBrep. Calls made through a
      // BrepEntity reference get the base-typed pointer instead.
      return (ZcBrBrep*)this.UnmanagedObject.ToPointer();
    }
    internal Brep(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) {
    }
    #region Collections
    /// <summary>
    /// Starting at startFrom iterate through all of the brep complexes.
    /// </summary>
    /// <param name="startFrom">null means start from the beginning, non-null means start from the startFrom</param>
    /// <returns>An enumerable collection that can be used with the foreach construct.</returns>
    public BrepComplexCollection GetComplexsStartingFrom(Complex startFrom) {
      // Builds a new collection holding only this Brep and startFrom. Creating it makes no native
      // call, and enumerators are built later, one per GetEnumerator call.
      return new BrepComplexCollection(this, startFrom);
    }

    /// <summary>
    /// Starting at startFrom iterate through all of the brep edges.
    /// </summary>
    /// <param name="startFrom">null means start from the beginning, non-null means start from the startFrom</param>
    /// <returns>An enumerable collection that can be used with the foreach construct.</returns>
    public BrepEdgeCollection GetEdgesStartingFrom(Edge startFrom) {
      return new BrepEdgeCollection(this, startFrom);
    }
    /// <summary>
    /// Starting at startFrom iterate through all of the brep faces.
    /// </summary>
    /// <param name="startFrom">null means start from the beginning, non-null means start from the startFrom</param>
    /// <returns>An enumerable collection that can be used with the foreach construct.</returns>
    public BrepFaceCollection GetFacesStartingFrom(Face startFrom) {
      return new BrepFaceCollection(this, startFrom);
    }
    /// <summary>
    /// Starting at startFrom iterate through all of the brep shells.
    /// </summary>
    /// <param name="startFrom">null means start from the beginning, non-null means start from the startFrom</param>
    /// <returns>An enumerable collection that can be used with the foreach construct.</returns>
    public BrepShellCollection GetShellsStartingFrom(Shell startFrom) {
      return new BrepShellCollection(this, startFrom);
    }
    /// <summary>
    /// Starting at startFrom iterate through all of the brep vertices.
    /// </summary>
    /// <param name="startFrom">null means start from the beginning, non-null means start from the startFrom</param>
    /// <returns>An enumerable collection that can be used with the foreach construct.</returns>
    public BrepVertexCollection GetVerticesStartingFrom(Vertex startFrom) {
      return new BrepVertexCollection(this, startFrom);
    }
    #endregion
    #region Properties
    /// <summary>
    /// An enumerable collection of all of the brep complexes that can be used with the foreach construct.
    /// </summary>
    public BrepComplexCollection Complexes {
      get {
        // Same as GetComplexsStartingFrom(null), and every read of this property builds a new
        // collection object.
        return new BrepComplexCollection(this, null);
      }
    }
    /// <summary>
    /// An enumerable collection of all of the brep edges that can be used with the foreach construct.
    /// </summary>
    public BrepEdgeCollection Edges {
      get {
        // Same as GetEdgesStartingFrom(null), with a new collection on each read.
        return new BrepEdgeCollection(this, null);
      }
    }
    /// <summary>
    /// An enumerable collection of all of the brep faces that can be used with the foreach construct.
    /// </summary>
    public BrepFaceCollection Faces {
      get {
        // Same as GetFacesStartingFrom(null), with a new collection on each read.
        return new BrepFaceCollection(this, null);
      }
    }
    /// <summary>
    /// An enumerable collection of all of the brep shells that can be used with the foreach construct.
    /// </summary>
    public BrepShellCollection Shells {
      get {
        // Same as GetShellsStartingFrom(null), with a new collection on each read.
        return new BrepShellCollection(this, null);
      }
    }
    /// <summary>
    /// An enumerable collection of all of the brep vertices that can be used with the foreach construct.
    /// </summary>
    public BrepVertexCollection Vertices {
      get {
        // Same as GetVerticesStartingFrom(null), with a new collection on each read.
        return new BrepVertexCollection(this, null);
      }
    }
    #endregion
  }


  /// <summary>
  /// This class represents a Complex in a BREP.
  /// </summary>
  [EvnoTec.ZaldeLix.Runtime.Wrapper("ZcBrComplex")]
  public sealed class Complex : BrepEntity {
    internal unsafe ZcBrComplex* GetUnmanagedObject() {
      if(this == null)
        return null;
      // Same address viewed as a ZcBrComplex. This method hides the BrepEntity version rather than
      // overriding it.
      return (ZcBrComplex*)this.UnmanagedObject.ToPointer();
    }
    internal Complex(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) {
    }
    #region Collections
    /// <summary>
    /// Starting at startFrom iterate through all shells comprising the complex.
    /// </summary>
    /// <param name="startFrom">null means start from the beginning, non-null means start from the startFrom</param>
    /// <returns>An enumerable collection that can be used with the foreach construct.</returns>
    public ComplexShellCollection GetShellsStartingFrom(Shell startFrom) {
      return new ComplexShellCollection(this, startFrom);
    }
    #endregion
    #region Properties
    /// <summary>
    /// An enumerable collection of all shells comprising the complex that can be used with the foreach construct.
    /// </summary>
    public ComplexShellCollection Shells {
      get {
        return new ComplexShellCollection(this, null);
      }
    }
    #endregion
  }

  /// <summary>
  /// This class represents an Edge in a BREP.
  /// </summary>
  [EvnoTec.ZaldeLix.Runtime.Wrapper("ZcBrEdge")]
  public sealed class Edge : BrepEntity {
    internal unsafe ZcBrEdge* GetUnmanagedObject() {
      if(this == null)
        return null;
      // Same address viewed as a ZcBrEdge, hiding the BrepEntity version.
      return (ZcBrEdge*)this.UnmanagedObject.ToPointer();
    }
    internal Edge(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) {
    }
    #region Collections
    /// <summary>
    /// Starting at startFrom iterate through all boundary loops on this edge.
    /// </summary>
    /// <param name="startFrom">null means start from the beginning, non-null means start from the startFrom</param>
    /// <returns>An enumerable collection that can be used with the foreach construct.</returns>
    public EdgeLoopCollection GetLoopsStartingFrom(BoundaryLoop startFrom) {
      return new EdgeLoopCollection(this, startFrom);
    }
    #endregion
    #region Properties
    /// <summary>
    /// An enumerable collection of all boundary loops on this edge that can be used with the foreach construct.
    /// </summary>
    public EdgeLoopCollection Loops {
      get {
        return new EdgeLoopCollection(this, null);
      }
    }
    #endregion
  }


  /// <summary>
  /// This class represents a Face in a BREP.
  /// </summary>
  [EvnoTec.ZaldeLix.Runtime.Wrapper("ZcBrFace")]
  public sealed class Face : BrepEntity {
    internal unsafe ZcBrFace* GetUnmanagedObject() {
      if(this == null)
        return null;
      // Same address viewed as a ZcBrFace, hiding the BrepEntity version.
      return (ZcBrFace*)this.UnmanagedObject.ToPointer();
    }
    internal Face(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) {
    }
    #region Collections
    /// <summary>
    /// Starting at startFrom iterate through all boundary loops on this face.
    /// </summary>
    /// <param name="startFrom">null means start from the beginning, non-null means start from the startFrom</param>
    /// <returns>An enumerable collection that can be used with the foreach construct.</returns>
    public FaceLoopCollection GetLoopsStartingFrom(BoundaryLoop startFrom) {
      return new FaceLoopCollection(this, startFrom);
    }
    #endregion
    #region Properties
    /// <summary>
    /// An enumerable collection of all boundary loops on this face that can be used with the foreach construct.
    /// </summary>
    public FaceLoopCollection Loops {
      get {
        return new FaceLoopCollection(this, null);
      }
    }
    /// <summary>
    /// The Shell that owns this Face.
    /// </summary>
    public unsafe Shell Shell {
      get {
        // Every read makes a new Shell wrapper with autoDelete set, which the native FaceGetShell
        // call fills in. Two reads never return the same wrapper instance.
        Shell ret = new Shell(new IntPtr(NativeHeap.New((ulong)sizeof(ZcBrShell))), true);
        Interop.Check(Module.FaceGetShell(GetUnmanagedObject(), ret.GetUnmanagedObject()));
        return ret;
      }
    }

    #endregion
  }


  /// <summary>
  /// This class represents a Shell in a BREP.
  /// </summary>
  [EvnoTec.ZaldeLix.Runtime.Wrapper("ZcBrShell")]
  public sealed class Shell : BrepEntity {
    internal unsafe ZcBrShell* GetUnmanagedObject() {
      if(this == null)
        return null;
      // Same address viewed as a ZcBrShell, hiding the BrepEntity version.
      return (ZcBrShell*)this.UnmanagedObject.ToPointer();
    }
    internal Shell(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) {
    }
    #region Collections
    /// <summary>
    /// Starting at startFrom iterate through faces on this shell.
    /// </summary>
    /// <param name="startFrom">null means start from the beginning, non-null means start from the startFrom</param>
    /// <returns>An enumerable collection that can be used with the foreach construct.</returns>
    public ShellFaceCollection GetFacesStartingFrom(Face startFrom) {
      return new ShellFaceCollection(this, startFrom);
    }
    #endregion
    #region Properties
    /// <summary>
    /// An enumerable collection of all faces on this shell that can be used with the foreach construct.
    /// </summary>
    public ShellFaceCollection Faces {
      get {
        return new ShellFaceCollection(this, null);
      }
    }
    #endregion
  }

  /// <summary>
  /// This class represents a Vertex in a BREP.
  /// </summary>
  [EvnoTec.ZaldeLix.Runtime.Wrapper("ZcBrVertex")]
  public sealed class Vertex : BrepEntity {
    internal unsafe ZcBrVertex* GetUnmanagedObject() {
      if(this == null)
        return null;
      // Same address viewed as a ZcBrVertex, hiding the BrepEntity version.
      return (ZcBrVertex*)this.UnmanagedObject.ToPointer();
    }
    internal Vertex(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) {
    }
    #region Collections
    /// <summary>
    /// Starting at startFrom iterate through loops to this vertex.
    /// </summary>
    /// <param name="startFrom">null means start from the beginning, non-null means start from the startFrom</param>
    /// <returns>An enumerable collection that can be used with the foreach construct.</returns>
    public VertexLoopCollection GetLoopsStartingFrom(BoundaryLoop startFrom) {
      return new VertexLoopCollection(this, startFrom);
    }
    /// <summary>
    /// Starting at startFrom iterate through edges on this vertex.
    /// </summary>
    /// <param name="startFrom">null means start from the beginning, non-null means start from the startFrom</param>
    /// <returns>An enumerable collection that can be used with the foreach construct.</returns>
    public VertexEdgeCollection GetEdgesStartingFrom(Edge startFrom) {
      return new VertexEdgeCollection(this, startFrom);
    }
    #endregion
    #region Properties
    /// <summary>
    /// An enumerable collection of all edges on this vertex that can be used with the foreach construct.
    /// </summary>
    public VertexEdgeCollection Edges {
      get {
        return new VertexEdgeCollection(this, null);
      }
    }
    /// <summary>
    /// An enumerable collection of all loops on this vertex that can be used with the foreach construct.
    /// </summary>
    public VertexLoopCollection Loops {
      get {
        return new VertexLoopCollection(this, null);
      }
    }
    #endregion
  }

  /// <summary>
  /// Each time DB produces a BREP (e.g. after a syncronization) this enumerable collection can be used to iterate
  /// through all of its complexes.
  /// </summary>
  public sealed class BrepComplexCollection : System.Collections.Generic.IEnumerable<Complex> {
    /// <summary>
    /// Only the owning Brep and the starting complex are kept. Enumeration state lives in the
    /// enumerator, so each GetEnumerator call gets its own.
    /// </summary>
    private Brep m_brep;
    private Complex m_complex;
    /// <summary>
    /// Returns an enumerator used by the foreach construct to iterate through all of the brep complexes.
    /// </summary>
    /// <returns>The enumerator.</returns>
    public BrepComplexEnumerator GetEnumerator() {
      // foreach binds to this public method and gets the concrete enumerator type. The two
      // explicit interface versions below return the same enumerator for LINQ and non-generic
      // callers.
      return new BrepComplexEnumerator(m_brep, m_complex);
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }
    System.Collections.Generic.IEnumerator<Complex> System.Collections.Generic.IEnumerable<Complex>.GetEnumerator() {
      return GetEnumerator();
    }
    /// <summary>
    /// complex may be null and is stored as given. The enumerator receives it unchanged as its
    /// starting point.
    /// </summary>
    internal BrepComplexCollection(Brep brep, Complex complex) {
      m_brep = brep;
      m_complex = complex;
    }
  }

  /// <summary>
  /// Each time DB produces a B-REP (e.g. after a syncronization) this enumerable collection can be used to iterate
  /// through all of its edges.
  /// </summary>
  public sealed class BrepEdgeCollection : System.Collections.Generic.IEnumerable<Edge> {
    /// <summary>
    /// As in BrepComplexCollection, only the owner and the starting edge are kept, and every
    /// GetEnumerator call builds a new enumerator from them.
    /// </summary>
    private Brep m_brep;
    private Edge m_edge;
    /// <summary>
    /// Returns an enumerator used by the foreach construct to iterate through all of the brep edges.
    /// </summary>
    /// <returns>The enumerator.</returns>
    public BrepEdgeEnumerator GetEnumerator() {
      return new BrepEdgeEnumerator(m_brep, m_edge);
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }
    System.Collections.Generic.IEnumerator<Edge> System.Collections.Generic.IEnumerable<Edge>.GetEnumerator() {
      return GetEnumerator();
    }
    internal BrepEdgeCollection(Brep brep, Edge edge) {
      m_brep = brep;
      m_edge = edge;
    }
  }

  /// <summary>
  /// Each time DB produces a B-REP (e.g. after a syncronization) this enumerable collection can be used to iterate
  /// through all of its faces.
  /// </summary>
  public sealed class BrepFaceCollection : System.Collections.Generic.IEnumerable<Face> {
    /// <summary>
    /// Only the owning Brep and the starting face are kept, and every GetEnumerator call builds a
    /// new enumerator from them.
    /// </summary>
    private Brep m_brep;
    private Face m_face;
    /// <summary>
    /// Returns an enumerator used by the foreach construct to iterate through all of the brep faces.
    /// </summary>
    /// <returns>The enumerator.</returns>
    public BrepFaceEnumerator GetEnumerator() {
      return new BrepFaceEnumerator(m_brep, m_face);
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }
    System.Collections.Generic.IEnumerator<Face> System.Collections.Generic.IEnumerable<Face>.GetEnumerator() {
      return GetEnumerator();
    }
    internal BrepFaceCollection(Brep brep, Face face) {
      m_brep = brep;
      m_face = face;
    }
  }

  /// <summary>
  /// Each time DB produces a B-REP (e.g. after a syncronization) this enumerable collection can be used to iterate
  /// through all of its shells.
  /// </summary>
  public sealed class BrepShellCollection : System.Collections.Generic.IEnumerable<Shell> {
    /// <summary>
    /// Only the owning Brep and the starting shell are kept, and every GetEnumerator call builds a
    /// new enumerator from them.
    /// </summary>
    private Brep m_brep;
    private Shell m_shell;
    /// <summary>
    /// Returns an enumerator used by the foreach construct to iterate through all of the brep shells.
    /// </summary>
    /// <returns>The enumerator.</returns>
    public BrepShellEnumerator GetEnumerator() {
      return new BrepShellEnumerator(m_brep, m_shell);
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }
    System.Collections.Generic.IEnumerator<Shell> System.Collections.Generic.IEnumerable<Shell>.GetEnumerator() {
      return GetEnumerator();
    }
    internal BrepShellCollection(Brep brep, Shell shell) {
      m_brep = brep;
      m_shell = shell;
    }
  }

  /// <summary>
  /// Each time DB produces a B-REP (e.g. after a syncronization) this enumerable collection can be used to iterate
  /// through all of its vertices.
  /// </summary>
  public sealed class BrepVertexCollection : System.Collections.Generic.IEnumerable<Vertex> {
    /// <summary>
    /// Only the owning Brep and the starting vertex are kept, and every GetEnumerator call builds a
    /// new enumerator from them.
    /// </summary>
    private Brep m_brep;
    private Vertex m_vertex;
    /// <summary>
    /// Returns an enumerator used by the foreach construct to iterate through all of the brep vertices.
    /// </summary>
    /// <returns>The enumerator.</returns>
    public BrepVertexEnumerator GetEnumerator() {
      return new BrepVertexEnumerator(m_brep, m_vertex);
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }
    System.Collections.Generic.IEnumerator<Vertex> System.Collections.Generic.IEnumerable<Vertex>.GetEnumerator() {
      return GetEnumerator();
    }
    internal BrepVertexCollection(Brep brep, Vertex vertex) {
      m_brep = brep;
      m_vertex = vertex;
    }
  }
}
