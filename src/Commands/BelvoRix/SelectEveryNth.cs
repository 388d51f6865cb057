/*
 * Lets the user pick objects, orders them along a path, then selects every nth one and deselects
 * the rest. Each object's position is the center of its bounding box. With auto-sort on,
 * SortPoints and InsertAtBestPosition grow a polyline through those centers; with it off, the user
 * draws the path. OrderConduit previews the auto-sorted order as red arrows while options are
 * prompted, and it is reset before the command ends.
 */
using System;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using AlnoNor.Common;

namespace AlnoNor.Commands.BelvoRix {
	public class SelectEveryNth : Command {
		static SelectEveryNth _instance;
		/// <summary>
		/// Kept for the life of the command and reused across runs, so every run resets it once it
		/// is finished.
		/// </summary>
		readonly OrderConduit _conduit;

		public SelectEveryNth() {
			Instance = this;
			this._conduit = new OrderConduit();
		}

		public override Guid Id =>
			new Guid("{404e31a6-c551-4a9a-b7c7-3f66e4ca211e}");

		public static SelectEveryNth Instance {
			get => _instance;
			private set => _instance = value;
		}

		public override string EnglishName =>
			Localization.CommandOrangeSelectEveryNth;

		protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
			UsageReporter.Record( UsageId.SelectEveryNth );

			Result getMultipleObjectsResult = RhinoGet.GetMultipleObjects(Localization.CommandOrangeSelectEveryNthObjects, false, ObjectType.AnyObject, out var inputObjects);

			if( getMultipleObjectsResult == Result.Success ) {
				// GetBoundingBox(false) gives a quick box, and its center is used as each object's
				// position in every later step.
				Point3d[] points = inputObjects.Select( r => r.Geometry().GetBoundingBox( false ).Center ).ToArray();
				this._conduit.Update( this.SortPoints( points ) );

				OptionGetter nthInput = new OptionGetter( doc, Localization.CommandOrangeSelectEveryNthPrompt, this, true, true );
				nthInput.AddToggle( Localization.CommandOrangeSelectEveryNthAutoSort, true, Localization.CommandOrangeSelectEveryNthAutoSortOff, Localization.CommandOrangeSelectEveryNthAutoSortOn );
				nthInput.AddInteger( Localization.CommandOrangeSelectEveryNthNth, 1, 1, 100000 );
				nthInput.Get();
				bool useAutoSort = nthInput.GetBool( Localization.CommandOrangeSelectEveryNthAutoSort );
				// One is added, so the prompted value is the number of objects skipped between
				// picks: entering 1 gives nth 2, which selects ranks 0, 2, 4 and so on.
				int nth = nthInput.GetInteger( Localization.CommandOrangeSelectEveryNthNth ) + 1;

				Polyline polyline = null;
				if( !useAutoSort && polyline == null ) {
					this._conduit.Reset();
					// If drawing is cancelled, polyline stays null and the selection is left
					// unchanged.
					if( RhinoGet.GetPolyline( out Polyline drawnPolyline ) == Result.Success ) {
						polyline = drawnPolyline;
					}
					else {
						polyline = null;
					}
				}
				else {
					polyline = this.SortPoints( points );
				}

				if( polyline != null ) {
					int counter = 0;
					foreach( SortedObject sortedObject in ( from objectRef in inputObjects select new SortedObject( objectRef, polyline ) ).OrderBy( r => r.Parameter ) ) {
						// Ranks that are multiples of nth are selected and every other input
						// object is explicitly deselected.
						if( counter++ % nth == 0 ) {
							doc.Objects.Select( sortedObject.Ref, true );
						}
						else {
							doc.Objects.Select( sortedObject.Ref, false );
						}
					}
				}

				this._conduit.Reset();
			}

			return getMultipleObjectsResult;
		}

		/// <summary>
		/// Pairs an object with the polyline parameter nearest its bounding box center, so sorting
		/// by Parameter orders the objects along the path.
		/// </summary>
		sealed class SortedObject {
			public readonly ObjRef Ref;
			public readonly double Parameter;

			public SortedObject( ObjRef objRef, Polyline polyline ) {
				this.Ref = objRef;
				this.Parameter = polyline.ClosestParameter( objRef.Geometry().GetBoundingBox( false ).Center );
			}
		}

		private Polyline SortPoints( Point3d[] selectedPoints, Polyline sortingPolyline ) {
			var orderd = from point in selectedPoints
							orderby sortingPolyline.ClosestParameter( point )
							select point;

			return new Polyline(orderd);
		}

		/// <summary>
		/// Starts from the first two points and inserts each further point one at a time, so the
		/// result depends on input order; fewer than two points are returned as a polyline
		/// unchanged.
		/// </summary>
		private Polyline SortPoints( Point3d[] pts ) {
			//This should only be called if pts.Length >= 2
			int cnt = pts.Length;
			if( cnt < 2 ) {
				return new Polyline( pts );
			}

			//Create the polyline that the points should be evenly spaced along...
			Polyline polyline = new Polyline( cnt );
			polyline.Add( pts[0] );
			polyline.Add( pts[1] );
			for( int i = 2; i < cnt; i++ ) {
				this.InsertAtBestPosition( polyline, pts[i] );
			}

			return polyline;
		}

		/// <summary>
		/// ClosestParameter yields t whose integer part is the segment index, so ceiling(t) is that
		/// segment's end vertex, and inserting there places pt inside the segment. With three
		/// vertices: t = 0.4 gives 1; t = 1.0 lies on a vertex and becomes 2; t = 2.0 becomes 3,
		/// equal to Count, so Insert appends; t = 0 gives 0, which puts pt at the front.
		/// </summary>
		private void InsertAtBestPosition( Polyline pol, Point3d pt ) {
			//Get closest parameter...
			double parameter = pol.ClosestParameter( pt );

			//First, let's assume it's before the closest segment...
			int idx = (int) Math.Ceiling( parameter );
			if( idx == parameter && parameter > 0 ) {
				idx += 1;
			}
			//Only add in the middle...
			if( idx > 0 && idx < pol.Count ) {
				//Test the connections and then sort the order of the connections to see which is shortest.
				double closestSegDist = pol[idx - 1].DistanceToSquared( pol[idx] );
				//Distance from pt to closest segment...
				double potential1 = pt.DistanceToSquared( pol[idx] ) + pt.DistanceToSquared( pol[idx - 1] );
				//Distance from start of pol to pt, plus closest segment...
				double potential2 = pt.DistanceToSquared( pol.First ) + closestSegDist;
				//Distance from end of pol to pt, plus closest segment...
				double potential3 = pt.DistanceToSquared( pol.Last ) + closestSegDist;
				// The middle insert is dropped when attaching to either end costs less in squared
				// distance, and pt then goes on whichever end is cheaper.
				if( potential1 > potential2 || potential1 > potential3 ) {
					if( potential2 < potential3 ) {
						pol.Insert( 0, pt );
					}
					else {
						pol.Add( pt );
					}

					return;
				}
			}

			//If all goes well, the pt will be inserted into the just before the closes segment...
			pol.Insert( idx, pt );
		}

		/// <summary>
		/// Draws only when there are more than two points, painting one arrow per segment over the
		/// viewport.
		/// </summary>
		class OrderConduit : DisplayConduit {
			Polyline _polyline;

			public void Reset() {
				if( this._polyline != null ) {
					this._polyline.Clear();
				}

				this._polyline = null;
				this.Enabled = false;
			}

			public void Update( Polyline polyline ) {
				if( polyline != null && polyline.Count > 2 ) {
					this._polyline = polyline;
					this.Enabled = true;
					return;
				}

				this.Reset();
			}

			protected override void DrawOverlay( DrawEventArgs e ) {
				if( this._polyline != null && this._polyline.Count > 2 ) {
					e.Display.DrawArrows( this._polyline.GetSegments(), Color.Red );
				}
			}
		}
	}
}
