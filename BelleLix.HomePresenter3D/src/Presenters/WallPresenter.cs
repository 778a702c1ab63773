/*
 * Builds the WPF 3D view of a wall and the geometry of its four surfaces. The view is a flat cap
 * across the top of the wall in two halves, plus white quads lining each fixture opening through
 * the wall's thickness. InitialUpdateContentCore puts the cap billboards and the opening group
 * into the content once; after that, UpdateContentCore moves the cap corners and UpdateSurfaces
 * refills the opening group. UpdateSurfaces also asks each surface presenter to refresh, and it
 * runs on every content update and on every fixture change the wall reports. PopulateMesh and
 * PopulateSkirtingMesh turn a surface into ordered columns of points for WallMeshBuilder, cutting
 * the long faces around the wall's fixtures.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Petzold.Media3D;
using System;

using BelleLix.HomeModel;
using BelleLix.MathEx;
using BelleLix.HomePresenter3D.Tools;

namespace BelleLix.HomePresenter3D.Presenters {
  /// <summary>
  /// Presenter bound to Wall objects by the HomeObject attribute. It reads the wall's WallSurface
  /// children by position, 0 to 3: 0 and 2 are the long faces, and 1 and 3 are the end faces, which
  /// are one thickness wide.
  /// </summary>
  [HomeObject(typeof(Wall))]
  public class WallPresenter : HomeObjectPresenter {
    /// <summary>
    /// The presented object cast to Wall; if the object is not a Wall, the cast gives null and the
    /// event subscription in the constructor throws.
    /// </summary>
    private readonly Wall _wall;
    private readonly Material _backMaterial = new DiffuseMaterial(new SolidColorBrush(Color.FromArgb(127, 255, 0, 0)));
    /// <summary>
    /// Half of the top cap, between the surface-0 edge and the centre line; _bb1 covers the half
    /// between the centre line and the surface-2 edge.
    /// </summary>
    private Billboard _bb0 = new Billboard();
    private Billboard _bb1 = new Billboard();

    /// <summary>
    /// Holds the quads lining each fixture opening; UpdateSurfaces empties and refills it.
    /// </summary>
    private readonly Model3DGroup _modelGroup = new Model3DGroup();

    /// <summary>
    /// White material shared by every opening quad.
    /// </summary>
    private readonly Material _boundsMaterial = new DiffuseMaterial(Brushes.White);

    /// <summary>
    /// White material for both top cap halves.
    /// </summary>
    private readonly DiffuseMaterial _mat = new DiffuseMaterial(Brushes.White);

    public WallPresenter(HomeObject homeObject)
      : base(homeObject) {
      // Frozen materials cannot be changed afterwards and can be shared by many models without
      // change tracking.
      _backMaterial.Freeze();

      _boundsMaterial.Freeze();
      _mat.Freeze();
      _wall = homeObject as Wall;
      // Fixture changes rebuild the openings and refresh the surfaces; Detach removes this handler
      // again.
      _wall.WallFixtureChanged += new EventHandler(_wall_WallFixtureChanged);
    }

    /// <summary>
    /// The wall's content is one group holding both cap halves and the opening group, so later
    /// updates change billboard corners or the group's children and never replace the content
    /// itself.
    /// </summary>
    protected override void InitialUpdateContentCore() {
      Model3DGroup uiContainer3D = new Model3DGroup();
      uiContainer3D.Children.Add(_bb0.Content);
      uiContainer3D.Children.Add(_bb1.Content);
      uiContainer3D.Children.Add(_modelGroup);
      Content.Content = uiContainer3D;
    }

    /// <summary>
    /// Places the cap at wall height in local coordinates, with x running along the wall from 0 to
    /// its length and y spanning plus or minus half the thickness. The +y edge is stretched by
    /// surface 0's offsets and the -y edge by surface 2's, while the centre line stays at 0 to
    /// length. With length 400 and surface 2 start 0 and end 10, the -y edge runs from x=0 to
    /// x=410.
    /// </summary>
    protected override void UpdateContentCore(string hint) {
      Vector3D center = new Vector3D(0, 0, Height);
      double length = WallVector.Length;
      double width = Thickness / 2;

      WallSurface surf0 = _wall.Surface(0);
      WallSurface surf2 = _wall.Surface(2);
      var p0 = new Point3D(-surf0.SurfaceEnd, width, Height);
      var p1 = new Point3D(length - surf0.SurfaceStart, width, Height);
      var p2 = new Point3D(surf2.SurfaceStart, -width, Height);
      var p3 = new Point3D(length + surf2.SurfaceEnd, -width, Height);
      var p4 = new Point3D(0, 0, Height);
      var p5 = new Point3D(length, 0, Height);
      // _bb0 joins the surface-0 edge (p0, p1) to the centre line (p4, p5); _bb1 joins the centre
      // line to the surface-2 edge (p2, p3).
      _bb0.LowerLeft = p0;
      _bb0.UpperLeft = p1;
      _bb0.LowerRight = p4;
      _bb0.UpperRight = p5;
      _bb1.LowerLeft = p4;
      _bb1.UpperLeft = p5;
      _bb1.LowerRight = p2;
      _bb1.UpperRight = p3;
      _bb0.Material = _mat;
      _bb1.Material = _mat;

      // The surfaces and openings are refreshed here as well, not only when a fixture changes.
      UpdateSurfaces();
    }

    void _wall_WallFixtureChanged(object sender, EventArgs e) {
      UpdateSurfaces();
    }

    /// <summary>
    /// Unsubscribes before the base detach, so the wall no longer calls into this presenter
    /// afterwards.
    /// </summary>
    protected override void Detach() {
      _wall.WallFixtureChanged -= _wall_WallFixtureChanged;
      base.Detach();
    }

    #region Properties
    /// <summary>
    /// Highlights the control item.
    /// </summary>
    /// <value>
    /// 	<see langword="true"/> if highlight; otherwise, <see langword="false"/>.
    /// </value>
    public override bool Highlight {
      get { return base.Highlight; }
      set {
        base.Highlight = value;
      }
    }
    /// <summary>
    /// Gets the wall thickness.
    /// </summary>
    /// <value>The wall thickness.</value>
    public double Thickness {
      get { return _wall.Thickness; }
    }
    /// <summary>
    /// Gets the wall height.
    /// </summary>
    /// <value>The wall height.</value>
    public double Height {
      get { return _wall.WallHeight; }
    }
    public Vector3D WallVector {
      get { return _wall.WallVector; }
    }
    /// <summary>
    /// The same value UpdateContentCore uses as the length of the cap.
    /// </summary>
    public double Length {
      get { return WallVector.Length; }
    }
    #endregion

    /// <summary>
    /// Looks a surface up by its position among the presented object's children; gives null when
    /// that child is not a WallSurface.
    /// </summary>
    WallSurface Surface(int i) {
      return HomeObject.Children[i] as WallSurface;
    }
    /// <summary>
    /// Builds a long face as a row of vertical point columns in surface coordinates, with x along
    /// the surface, y as height and z at 0. The first column sits at the surface start and the last
    /// at the wall length plus the surface end; each fixture adds two columns in between, one per
    /// edge. Each column lists its heights from top to bottom, and WallMeshBuilder.BuildMesh makes
    /// the mesh from the array. End faces, and walls with fewer than four children, go to
    /// PopulateSimpleMesh instead.
    /// </summary>
    public MeshGeometry3D PopulateMesh(WallSurfacePresenter surfP) {
      var ws = surfP.HomeObject as WallSurface;
      // The child count is tested first, and the test short-circuits the Surface(1) and Surface(3)
      // lookups.
      if (_wall.Children.Count < 4 || ws == Surface(1) || ws == Surface(3)) {
        return PopulateSimpleMesh(surfP);
      }
      // The same fixture set is used whichever long face ws is, so each opening is cut through
      // both faces.
      IEnumerable<HomeObject> wfs = _wall.GetSurfacesChildrenObjects().
        Where(ho=> ho is WallFixture);
      // The array holds one column for the start, two per fixture and one for the end, and i fills
      // exactly that many slots. Count() runs the query here, and the ordered query below runs it
      // again.
      Point3D[][] points3d = new Point3D[2 + wfs.Count()*2][];
      var wallHeight = _wall.WallHeight;
      var wallLength = _wall.Length;
      // On the Right side, columns use the wall's local x directly, so fixtures are sorted by
      // ascending local x to keep the columns in increasing order.
      if (_wall.GetSideOfSurface(_wall.Start, ws) == Side.Right) {
        wfs = wfs.OrderBy(wf=> {
          var p = wf.TransformToWorld(new Point3D());
          var pLocal = _wall.TransformToLocal(p);
          return pLocal.X;
        });
        var x = ws.SurfaceStart;
        var i = 0;
        points3d[i++] = new Point3D[] {
            new Point3D(x, wallHeight, 0),
            new Point3D(x, 0, 0)
          };
        foreach (WallFixture wf in wfs) {
          // A fixture's edges are its local origin x plus the bounds offset, and that sum plus the
          // bounds width: with origin 100, bounds X -40 and width 80, the columns sit at 60 and
          // 140.
          var wfBounds = wf.ActualBounds;
          var wfCenter = wf.TransformToWorld(new Point3D());
          var wfCenterLocal = _wall.TransformToLocal(wfCenter);
          // A HomeWin column has four heights: wall top, window head (origin z plus bounds Z plus
          // height), sill, and floor. The strip between its two edge columns can then stay open at
          // the window and still fill the wall above and below it.
          if (wf is HomeWin) {
            x = wfCenterLocal.X + wfBounds.X;
            // A window whose top reaches the wall height gets its head at the top (the top point
            // twice), so the strip leaves the window open and fills the wall below the sill.
            if (wfCenterLocal.Z + wfBounds.Z + wfBounds.SizeZ >= wallHeight) {
              points3d[i++] = new Point3D[] {
                new Point3D(x, wallHeight, 0),
                new Point3D(x, wallHeight, 0),
                new Point3D(x, wfCenterLocal.Z+wfBounds.Z, 0),
                new Point3D(x, 0, 0)
              };
              x = wfCenterLocal.X + wfBounds.X + wfBounds.SizeX;
              points3d[i++] = new Point3D[] {
                new Point3D(x, wallHeight, 0),
                new Point3D(x, wallHeight, 0),
                new Point3D(x, wfCenterLocal.Z+wfBounds.Z, 0),
                new Point3D(x, 0, 0)
              };
            } else {
              points3d[i++] = new Point3D[] {
                new Point3D(x, wallHeight, 0),
                new Point3D(x, wfCenterLocal.Z+wfBounds.Z+wfBounds.SizeZ, 0),
                new Point3D(x, wfCenterLocal.Z+wfBounds.Z, 0),
                new Point3D(x, 0, 0)
              };
              x = wfCenterLocal.X + wfBounds.X + wfBounds.SizeX;
              points3d[i++] = new Point3D[] {
                new Point3D(x, wallHeight, 0),
                new Point3D(x, wfCenterLocal.Z+wfBounds.Z+wfBounds.SizeZ, 0),
                new Point3D(x, wfCenterLocal.Z+wfBounds.Z, 0),
                new Point3D(x, 0, 0)
              };
            }
          } else {
            // Other fixtures get three heights: wall top, fixture top, and floor. The fixture top
            // is origin z plus its height, without bounds Z, so the opening reaches the floor.
            // When that top reaches the wall height, the column keeps only the top and floor
            // points.
            x = wfCenterLocal.X + wfBounds.X;
            if (wfCenterLocal.Z + wfBounds.SizeZ >= wallHeight) {
              points3d[i++] = new Point3D[] {
                new Point3D(x, wallHeight, 0),
                new Point3D(x, 0, 0)
              };
              x = wfCenterLocal.X + wfBounds.X + wfBounds.SizeX;
              points3d[i++] = new Point3D[] {
                new Point3D(x, wallHeight, 0),
                new Point3D(x, 0, 0)
              };
            } else {
              points3d[i++] = new Point3D[] {
                new Point3D(x, wallHeight, 0),
                new Point3D(x, wfCenterLocal.Z+wfBounds.SizeZ, 0),
                new Point3D(x, 0, 0)
              };
              x = wfCenterLocal.X + wfBounds.X + wfBounds.SizeX;
              points3d[i++] = new Point3D[] {
                new Point3D(x, wallHeight, 0),
                new Point3D(x, wfCenterLocal.Z+wfBounds.SizeZ, 0),
                new Point3D(x, 0, 0)
              };
            }
          }
        }
        // The closing column extends past the wall length by the surface end offset, mirroring the
        // start column at SurfaceStart.
        x = wallLength + ws.SurfaceEnd;
        points3d[i++] = new Point3D[] {
            new Point3D(x, wallHeight, 0),
            new Point3D(x, 0, 0)
          };
      } else {
        // On the other side, x is mirrored as the wall length minus the local x, so fixtures are
        // sorted by descending local x to keep the columns increasing. With length 500, origin
        // 100, bounds X -40 and width 80, the edges land at 360 and 440, and the fixture's far
        // edge comes first.
        wfs = wfs.OrderByDescending(wf => {
          var p = wf.TransformToWorld(new Point3D());
          var pLocal = _wall.TransformToLocal(p);
          return pLocal.X;
        });
        double x = ws.SurfaceStart;
        var i = 0;
        points3d[i++] = new Point3D[] {
            new Point3D(x, wallHeight, 0),
            new Point3D(x, 0, 0)
          };
        foreach (WallFixture wf in wfs) {
          var wfBounds = wf.ActualBounds;
          var wfCenter = wf.TransformToWorld(new Point3D());
          var wfCenterLocal = _wall.TransformToLocal(wfCenter);
          if (wf is HomeWin) {
            x = wallLength - wfCenterLocal.X - wfBounds.X - wfBounds.SizeX;
            if (wfCenterLocal.Z + wfBounds.Z + wfBounds.SizeZ >= wallHeight) {
              points3d[i++] = new Point3D[] {
                new Point3D(x, wallHeight, 0),
                new Point3D(x, wallHeight, 0),
                new Point3D(x, wfCenterLocal.Z+wfBounds.Z, 0),
                new Point3D(x, 0, 0)
              };
              x = wallLength - wfCenterLocal.X - wfBounds.X;
              points3d[i++] = new Point3D[] {
                new Point3D(x, wallHeight, 0),
                new Point3D(x, wallHeight, 0),
                new Point3D(x, wfCenterLocal.Z+wfBounds.Z, 0),
                new Point3D(x, 0, 0)
              };
            } else {
              points3d[i++] = new Point3D[] {
                new Point3D(x, wallHeight, 0),
                new Point3D(x, wfCenterLocal.Z+wfBounds.Z+wfBounds.SizeZ, 0),
                new Point3D(x, wfCenterLocal.Z+wfBounds.Z, 0),
                new Point3D(x, 0, 0)
              };
              x = wallLength - wfCenterLocal.X - wfBounds.X;
              points3d[i++] = new Point3D[] {
                new Point3D(x, wallHeight, 0),
                new Point3D(x, wfCenterLocal.Z+wfBounds.Z+wfBounds.SizeZ, 0),
                new Point3D(x, wfCenterLocal.Z+wfBounds.Z, 0),
                new Point3D(x, 0, 0)
              };
            }
          } else {
            x = wallLength - wfCenterLocal.X - wfBounds.X - wfBounds.SizeX;
            if (wfCenterLocal.Z + wfBounds.SizeZ >= wallHeight) {
              points3d[i++] = new Point3D[] {
                new Point3D(x, wallHeight, 0),
                new Point3D(x, 0, 0)
              };
              x = wallLength - wfCenterLocal.X - wfBounds.X;
              points3d[i++] = new Point3D[] {
                new Point3D(x, wallHeight, 0),
                new Point3D(x, 0, 0)
              };
            } else {
              points3d[i++] = new Point3D[] {
                new Point3D(x, wallHeight, 0),
                new Point3D(x, wfCenterLocal.Z+wfBounds.SizeZ, 0),
                new Point3D(x, 0, 0)
              };
              x = wallLength - wfCenterLocal.X - wfBounds.X;
              points3d[i++] = new Point3D[] {
                new Point3D(x, wallHeight, 0),
                new Point3D(x, wfCenterLocal.Z+wfBounds.SizeZ, 0),
                new Point3D(x, 0, 0)
              };
            }
          }
        }
        x = wallLength + ws.SurfaceEnd;
        points3d[i++] = new Point3D[] {
            new Point3D(x, surfP.Size.Height, 0),
            new Point3D(x, 0, 0)
          };
      }
      return WallMeshBuilder.BuildMesh(points3d);
    }
    /// <summary>
    /// Builds an end face, one thickness wide, from up to two half-width panels. Surface 1 shows
    /// its 0..hw half only when surface 2's end offset is zero, and its hw..thickness half only
    /// when surface 0's start offset is zero. Any other surface checks surface 0's end and surface
    /// 2's start instead. When both halves appear, the column at hw is listed twice, once per
    /// panel.
    /// </summary>
    MeshGeometry3D PopulateSimpleMesh(WallSurfacePresenter surfP) {
      WallSurface ws = (WallSurface)surfP.HomeObject;
      WallSurface surf0 = _wall.Surface(0);
      WallSurface surf2 = _wall.Surface(2);
      var wallHeight = _wall.WallHeight;
      var wallThickness = _wall.Thickness;
      var hw = wallThickness / 2;
      var points3d = new List<Point3D[]>();
      if (ws == _wall.Surface(1)) {
        if (surf2.SurfaceEnd.EqualsZero()) {
          points3d.Add(new Point3D[] {
            new Point3D(0, wallHeight, 0),
            new Point3D(0, 0, 0)
          });
          points3d.Add(new Point3D[] {
            new Point3D(hw, wallHeight, 0),
            new Point3D(hw, 0, 0)
          });
        }
        if (surf0.SurfaceStart.EqualsZero()) {
          points3d.Add(new Point3D[] {
            new Point3D(hw, wallHeight, 0),
            new Point3D(hw, 0, 0)
          });
          points3d.Add(new Point3D[] {
            new Point3D(wallThickness, wallHeight, 0),
            new Point3D(wallThickness, 0, 0)
          });
        }
      } else {
        if(surf0.SurfaceEnd.EqualsZero()) {
          points3d.Add(new Point3D[] {
            new Point3D(0, wallHeight, 0),
            new Point3D(0, 0, 0)
          });
          points3d.Add(new Point3D[] {
            new Point3D(hw, wallHeight, 0),
            new Point3D(hw, 0, 0)
          });
        }
        if(surf2.SurfaceStart.EqualsZero()) {
          points3d.Add(new Point3D[] {
            new Point3D(hw, wallHeight, 0),
            new Point3D(hw, 0, 0)
          });
          points3d.Add(new Point3D[] {
            new Point3D(wallThickness, wallHeight, 0),
            new Point3D(wallThickness, 0, 0)
          });
        }
      }
      // When both neighbouring offsets are non-zero, no panel qualifies and the end face gets no
      // mesh.
      if (points3d.Count == 0) return null;
      return WallMeshBuilder.BuildMesh(points3d.ToArray());
    }
    /// <summary>
    /// Refreshes the four surface presenters, then rebuilds every opening quad from scratch. Each
    /// of the four surface children must have a registered WallSurfacePresenter, because the result
    /// of the lookup is used without a check.
    /// </summary>
    private void UpdateSurfaces() {
      for (int i=0; i<4; i++) {
        var s = Surface(i);
        var surfacePresenter = HomeObjectPresenter.GetHomePresenter(s) as WallSurfacePresenter;
        surfacePresenter.UpdateContentRecursive();
      }

      // Clearing first makes sure quads of moved or removed fixtures do not stay behind.
      _modelGroup.Children.Clear();
      var wfs = _wall.GetSurfacesChildrenObjects().Where(ho => ho is WallFixture);
      foreach (WallFixture wf in wfs) {
        Billboard bb;
        var wfBounds = wf.ActualBounds;
        var wfP0 = wf.TransformToWorld(new Point3D());
        var wfCenterLocal = _wall.TransformToLocal(wfP0);
        // The opening spans x0..x1 along the wall and z0..z1 in height, with z0 at the fixture
        // origin. The four quads below each cover the full thickness from -hw to +hw and line the
        // top, the x0 side, the x1 side and the bottom of the opening.
        var z0 = wfCenterLocal.Z;
        var z1 = wfCenterLocal.Z + wfBounds.Size.Z;
        var x0 = wfCenterLocal.X + wfBounds.X;
        var x1 = wfCenterLocal.X + wfBounds.X + wfBounds.Size.X;
        var hw = Thickness/2;
        bb = new Billboard();
        bb.LowerLeft = new Point3D(x0, -hw, z1);
        bb.LowerRight = new Point3D(x0, hw, z1);
        bb.UpperLeft = new Point3D(x1, -hw, z1);
        bb.UpperRight = new Point3D(x1, hw, z1);
        bb.Material = _boundsMaterial;
        _modelGroup.Children.Add(bb.Content);
        bb = new Billboard();
        bb.LowerLeft = new Point3D(x0, -hw, z0);
        bb.LowerRight = new Point3D(x0, hw, z0);
        bb.UpperLeft = new Point3D(x0, -hw, z1);
        bb.UpperRight = new Point3D(x0, hw, z1);
        bb.Material = _boundsMaterial;
        _modelGroup.Children.Add(bb.Content);
        bb = new Billboard();
        bb.LowerLeft = new Point3D(x1, hw, z0);
        bb.LowerRight = new Point3D(x1, -hw, z0);
        bb.UpperLeft = new Point3D(x1, hw, z1);
        bb.UpperRight = new Point3D(x1, -hw, z1);
        bb.Material = _boundsMaterial;
        _modelGroup.Children.Add(bb.Content);
        bb = new Billboard();
        bb.LowerLeft = new Point3D(x0, hw, z0);
        bb.LowerRight = new Point3D(x0, -hw, z0);
        bb.UpperLeft = new Point3D(x1, hw, z0);
        bb.UpperRight = new Point3D(x1, -hw, z0);
        bb.Material = _boundsMaterial;
        _modelGroup.Children.Add(bb.Content);
      }
    }
    /// <summary>
    /// Generates mesh of skirting for specified wall surface
    /// </summary>
    /// <param name="wallSurfacePresenter">
    /// the presenter of wall surface
    /// </param>
    /// <returns>
    /// wall skirting mesh
    /// </returns>
    public MeshGeometry3D PopulateSkirtingMesh(WallSurfacePresenter wallSurfacePresenter) {
      var ws = (WallSurface)wallSurfacePresenter.HomeObject;
      if (_wall.Children.Count < 4 || ws == Surface(1) || ws == Surface(3)) {
        return PopulateSimpleSkirtingMesh(wallSurfacePresenter);
      }
      IEnumerable<HomeObject> wfs = _wall.GetSurfacesChildrenObjects().
        Where(ho=> ho is WallFixture && ho.Elevation.EqualsZero());
      Point3D[][] points3d = new Point3D[2 + wfs.Count()*2][];
      var height = Skirting.Height;
      var bottom = Skirting.Thickness;
      var wallLength = _wall.Length;
      // The side test and sort order follow the same rule as PopulateMesh, so skirting gaps line
      // up with the cut-outs in the face.
      if (_wall.GetSideOfSurface(_wall.Start, ws) == Side.Right) {
        wfs = wfs.OrderBy(wf=> {
          var p = wf.TransformToWorld(new Point3D());
          var pLocal = _wall.TransformToLocal(p);
          return pLocal.X;
        });
        var x = ws.SurfaceStart;
        var i = 0;
        points3d[i++] = new Point3D[] {
            new Point3D(x, height, bottom),
            new Point3D(x, 0, bottom)
          };
        foreach (WallFixture wf in wfs) {
          var wfBounds = wf.ActualBounds;
          var wfCenter = wf.TransformToWorld(new Point3D());
          var wfCenterLocal = _wall.TransformToLocal(wfCenter);
          x = wfCenterLocal.X + wfBounds.X;
          points3d[i++] = new Point3D[] {
            new Point3D(x, height, bottom),
            new Point3D(x, 0, bottom)
          };
          x = wfCenterLocal.X + wfBounds.X + wfBounds.SizeX;
          points3d[i++] = new Point3D[] {
            new Point3D(x, height, bottom),
            new Point3D(x, 0, bottom)
          };
        }
        x = wallLength + ws.SurfaceEnd;
        points3d[i++] = new Point3D[] {
            new Point3D(x, height, bottom),
            new Point3D(x, 0, bottom)
          };
      } else {
        wfs = wfs.OrderByDescending(wf => {
          var p = wf.TransformToWorld(new Point3D());
          var pLocal = _wall.TransformToLocal(p);
          return pLocal.X;
        });
        double x = ws.SurfaceStart;
        var i = 0;
        points3d[i++] = new Point3D[] {
            new Point3D(x, height, bottom),
            new Point3D(x, 0, bottom)
          };
        foreach (WallFixture wf in wfs) {
          var wfBounds = wf.ActualBounds;
          var wfCenter = wf.TransformToWorld(new Point3D());
          var wfCenterLocal = _wall.TransformToLocal(wfCenter);
          // Mirrored like the face mesh: with length 500, origin 100, bounds X -40 and width 80,
          // the gap runs from 360 to 440.
          x = wallLength - wfCenterLocal.X - wfBounds.X - wfBounds.SizeX;
          points3d[i++] = new Point3D[] {
            new Point3D(x, height, bottom),
            new Point3D(x, 0, bottom)
          };
          x = wallLength - wfCenterLocal.X - wfBounds.X;
          points3d[i++] = new Point3D[] {
            new Point3D(x, height, bottom),
            new Point3D(x, 0, bottom)
          };
        }
        x = wallLength + ws.SurfaceEnd;
        points3d[i++] = new Point3D[] {
            new Point3D(x, height, bottom),
            new Point3D(x, 0, bottom)
          };
      }
      return WallMeshBuilder.BuildMesh(points3d);
    }
    /// <summary>
    /// Skirting version of PopulateSimpleMesh: the half-width panels follow the same offset rules,
    /// at skirting height and pushed out by Skirting.Thickness. It returns null when neither half
    /// qualifies.
    /// </summary>
    MeshGeometry3D PopulateSimpleSkirtingMesh(WallSurfacePresenter wallSurfacePresenter) {
      WallSurface ws = (WallSurface)wallSurfacePresenter.HomeObject;
      WallSurface surf0 = _wall.Surface(0);
      WallSurface surf2 = _wall.Surface(2);
      var height = Skirting.Height;
      var wallThickness = _wall.Thickness;
      var hw = wallThickness / 2;
      var bottom = Skirting.Thickness;
      var points3d = new List<Point3D[]>();
      if (ws == _wall.Surface(1)) {
        if (surf2.SurfaceEnd.EqualsZero()) {
          points3d.Add(new Point3D[] {
            new Point3D(0, height, bottom),
            new Point3D(0, 0, bottom)
          });
          points3d.Add(new Point3D[] {
            new Point3D(hw, height, bottom),
            new Point3D(hw, 0, bottom)
          });
        }
        if (surf0.SurfaceStart.EqualsZero()) {
          points3d.Add(new Point3D[] {
            new Point3D(hw, height, bottom),
            new Point3D(hw, 0, bottom)
          });
          points3d.Add(new Point3D[] {
            new Point3D(wallThickness, height, bottom),
            new Point3D(wallThickness, 0, bottom)
          });
        }
      } else {
        if (surf0.SurfaceEnd.EqualsZero()) {
          points3d.Add(new Point3D[] {
            new Point3D(0, height, bottom),
            new Point3D(0, 0, bottom)
          });
          points3d.Add(new Point3D[] {
            new Point3D(hw, height, bottom),
            new Point3D(hw, 0, bottom)
          });
        }
        if (surf2.SurfaceStart.EqualsZero()) {
          points3d.Add(new Point3D[] {
            new Point3D(hw, height, bottom),
            new Point3D(hw, 0, bottom)
          });
          points3d.Add(new Point3D[] {
            new Point3D(wallThickness, height, bottom),
            new Point3D(wallThickness, 0, bottom)
          });
        }
      }
      if (points3d.Count == 0) return null;
      return WallMeshBuilder.BuildMesh(points3d.ToArray());
    }
  }
}
