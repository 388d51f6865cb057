/*
 * Toggles an on-screen info panel that describes the currently selected objects. Each run flips
 * the reporter on or off. Switching on prompts for font size, object limit, text color and which
 * details to show, then subscribes to the document's select, deselect and deselect-all events;
 * switching off unsubscribes. The handlers keep _objects, a map from object id to a prebuilt info
 * string, and push it to the reporter after each change. Strings are built when an object is
 * selected, so they reflect the options in force at that moment.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using AlnoNor.Common;
using Polyline = Rhino.Geometry.Polyline;

namespace AlnoNor.Commands.BelvoRix {
	public class ShowObjectInfoOnScreen : Command {
		readonly Reporter _reporter;
		static ShowObjectInfoOnScreen _instance;

		/// <summary>
		/// Upper limit on entries kept in _objects; it is overwritten from the prompt on each
		/// switch-on, within the range 1 to 50.
		/// </summary>
		int _numberOfObjectsToShowInfoFor = 3;
		/// <summary>
		/// Keyed by object id, so reselecting an object replaces its entry instead of adding
		/// another.
		/// </summary>
		readonly Dictionary<Guid, string> _objects = new Dictionary<Guid, string>();
		bool _showObjectType = true;
		bool _showLayer = true;
		bool _showMaterial = true;
		bool _showName = true;
		bool _showUserData = true;

		public ShowObjectInfoOnScreen() {
			Instance = this;
			this._reporter = new Reporter();
		}

		void OnDeselectObjects( object sender, RhinoObjectSelectionEventArgs rhinoObjectSelectionEventArgs ) {
			// Only the ids in this event are removed; other selected objects keep their entries.
			foreach( var selObj in rhinoObjectSelectionEventArgs.RhinoObjects ) {
				this._objects.Remove( selObj.Id );
			}

			this.UpdateEtoInfo();
		}

		void OnSelectObjects( object sender, RhinoObjectSelectionEventArgs rhinoObjectSelectionEventArgs ) {
			foreach( var selObj in rhinoObjectSelectionEventArgs.RhinoObjects ) {
				// Once the limit is reached, the remaining objects of this event are skipped and
				// the reporter is told to show its too-many notice; an id already present is
				// skipped too.
				if( this._objects.Count >= this._numberOfObjectsToShowInfoFor ) {
					this._reporter.ShowTooManyObjectsMessage = true;
					break;
				}

				this._objects[selObj.Id] = this.GetObjectInfoString( rhinoObjectSelectionEventArgs.Document, selObj );
			}

			this.UpdateEtoInfo();
		}

		/// <summary>
		/// A single object is shown as separate trimmed lines. Several objects are shown as one
		/// entry each, with their line breaks turned into &lt;br&gt; so each stays a single entry.
		/// </summary>
		void UpdateEtoInfo() {
			if( this._objects.Count == 0 ) {
				this._reporter.DisableEtoDialog();
			}
			else if( this._objects.Count == 1 ) {
				this._reporter.UpdateEtoInfo( this._objects.Values.First().Split( '\n' )
					.Select( r => r.Trim() ) );
			}
			else {
				this._reporter.UpdateEtoInfo( this._objects.Values.Select( r => r.Replace( "\n", "<br>" ) ) );
			}
		}

		/// <summary>
		/// Concatenates localized fragments in a fixed order: geometry details, name, layer,
		/// material and user strings, each gated by its _show flag. Most lengths and areas are
		/// rounded to three decimals.
		/// </summary>
		string GetObjectInfoString( RhinoDoc doc, RhinoObject obj ) {
			string output = Localization.CommandOrangeObjectInfoDefaultText;
			if( this._showObjectType ) {
				switch( obj.ObjectType ) {
					case ObjectType.InstanceReference:
						if( obj.Geometry is InstanceReferenceGeometry instanceReference ) {
							// Block instances report the name of the block definition they
							// reference.
							output += string.Format( Localization.CommandOrangeObjectInfoBlock, doc.InstanceDefinitions.FindId( instanceReference.ParentIdefId ).Name );
						}
						break;
					case ObjectType.Curve:
						{
							Curve crv = (Curve)obj.Geometry;
							// Circles are tested ahead of arcs and report their radius and
							// enclosed area.
							if( crv.TryGetCircle( out Circle circle ) ) {
								output += string.Format( Localization.CommandOrangeObjectInfoRadius, Math.Round( circle.Radius, 3 ) );
								output += string.Format( Localization.CommandOrangeObjectInfoArea, Math.Round( AreaMassProperties.Compute( crv, 1e-05 ).Area, 3 ) );
							}
							else if( crv.TryGetArc( out Arc arc ) ) {
								output += string.Format( Localization.CommandOrangeObjectInfoObjectTypeArcText, arc.Radius, arc.Length );
							}
							else {
								bool isPlanar = crv.IsPlanar();
								if( crv.TryGetPolyline( out Polyline polyline ) ) {
									// A one-segment polyline is a straight line and is reported
									// with its length only.
									if( polyline.SegmentCount == 1 ) {
										output += string.Format( Localization.CommandOrangeObjectInfoLineObjectTypeText, Math.Round( polyline.Length, 3 ) );
									}
									else {
										if( isPlanar ) {
											output += Localization.CommandOrangeObjectInfoObjectTypePlanarText;
										}

										if( crv.IsClosed ) {
											output += Localization.CommandOrangeObjectInfoObjectTypeClosedText;
										}

										output += string.Format( Localization.CommandOrangeObjectInfoObjectTypeObjectTypePolylineText, polyline.SegmentCount,
											Math.Round( polyline.Length, 3 ) );
										// Area is added only for closed planar curves, the case in
										// which a curve encloses a region.
										if( crv.IsClosed && isPlanar ) {
											output += string.Format( Localization.CommandOrangeObjectInfoArea, Math.Round( AreaMassProperties.Compute( crv, 1e-05 ).Area, 3 ) );
										}
									}
								}
								else {
									if( isPlanar ) {
										output += Localization.CommandOrangeObjectInfoObjectTypePlanarText;
									}

									if( crv.IsClosed ) {
										output += Localization.CommandOrangeObjectInfoObjectTypeClosedText;
									}

									output += string.Format( Localization.CommandOrangeObjectInfoObjectTypeCurveText, Math.Round( crv.GetLength( 0.0001 ), 3 ) );
									if( crv.IsClosed && isPlanar ) {
										output += string.Format( Localization.CommandOrangeObjectInfoArea, Math.Round( AreaMassProperties.Compute( crv, 1e-05 ).Area, 3 ) );
									}
								}
							}
							break;
						}
					case ObjectType.Extrusion:
						Extrusion extr = (Extrusion)obj.Geometry;
						if( extr.IsSolid ) {
							output += Localization.CommandOrangeObjectInfoObjectTypeSolidText;
						}

						// Any cap count other than two is reported as open.
						if( extr.CapCount != 2 ) {
							output += Localization.CommandOrangeObjectInfoObjectTypeSolidOpen;
						}

						output += string.Format( Localization.CommandOrangeObjectInfoObjectTypeSolidExtrusion, Math.Round( extr.PathLineCurve().GetLength( 0.0001 ), 3 ) );
						break;
					case ObjectType.Mesh:
						Mesh meshObject = (Mesh)obj.Geometry;
						if( meshObject.IsClosed ) {
							output += Localization.CommandOrangeObjectInfoObjectTypeClosedText;
						}

						output += string.Format( Localization.CommandOrangeObjectInfoMeshObjectInfo, meshObject.Faces.Count, meshObject.Vertices.Count );
						// The flags request area only, skipping first, second and product moments.
						output += string.Format( Localization.CommandOrangeObjectInfoArea, Math.Round( AreaMassProperties.Compute( meshObject, true, false, false, false ).Area, 3 ) );
						break;
					case ObjectType.Point:
						output += Localization.CommandOrangeObjectInfoObjectTypePointText;
						Rhino.Geometry.Point pointObj = obj.Geometry as Rhino.Geometry.Point;
						// If the geometry is not a Point, only the type text is written.
						if( pointObj is null ) {
							break;
						}
						output += string.Format( Localization.CommandOrangeObjectInfoPointXYZFormat, pointObj.Location.X, pointObj.Location.Y, pointObj.Location.Z );

						break;
					case ObjectType.Surface:
						Surface surface = (Surface)obj.Geometry;
						if( surface.IsPlanar() ) {
							output += Localization.CommandOrangeObjectInfoObjectTypePlanarText;
						}

						if( surface.IsSolid ) {
							output += Localization.CommandOrangeObjectInfoObjectTypeSolidText;
						}
						output += Localization.CommandOrangeObjectInfoObjectTypeSurfaceText;
						output += string.Format( Localization.CommandOrangeObjectInfoArea, Math.Round( AreaMassProperties.Compute( surface, true, false, false, false ).Area, 3 ) );

						break;
					case ObjectType.Brep:
						Brep brep = (Brep)obj.Geometry;
						if( brep.IsSolid ) {
							output += Localization.CommandOrangeObjectInfoObjectTypeSolidText;
						}

						// IsSurface is tested first. A brep that fails it but has one underlying
						// surface counts as a single patch; anything else counts as a polysurface.
						if( brep.IsSurface ) {
							output += Localization.CommandOrangeObjectInfoObjectTypeSurfaceText;
						}
						else if( brep.Surfaces.Count == 1 ) {
							output += Localization.CommandOrangeObjectInfoObjectTypeSinglePatchText;
						}
						else {
							output += Localization.CommandOrangeObjectInfoObjectTypePolysurfaceText;
						}

						output += string.Format( Localization.CommandOrangeObjectInfoArea, Math.Round( AreaMassProperties.Compute( brep, true, false, false, false ).Area, 3 ) );

						break;
					default:
						output += string.Format( Localization.CommandOrangeObjectInfoObjectTypeObjectText, obj.ObjectType );
						break;
				}
			}

			if( this._showName &&
				!string.IsNullOrEmpty( obj.Attributes.Name ) ) {
				output += string.Format( Localization.CommandOrangeObjectInfoNameText, obj.Attributes.Name );
			}

			if( this._showLayer ) {
				// Each level of a nested layer path goes on its own line, because the :: separator
				// is replaced with <br>.
				output += string.Format( Localization.CommandOrangeObjectInfoLayerText, doc.Layers[obj.Attributes.LayerIndex].FullPath.Replace( "::", "<br>" ) );
			}

			if( this._showMaterial ) {
				// GetMaterial(true) asks for the front material, and a null name is shown as the
				// localized none text.
				var materialName = obj.GetMaterial( true ).Name;

				if( materialName == null ) {
					materialName = Localization.CommandOrangeObjectInfoMaterialNone;
				}

				// The source enum name drops its Material word, so MaterialFromLayer prints as
				// FromLayer.
				output += string.Format( Localization.CommandOrangeObjectInfoMaterialText, materialName,
					obj.Attributes.MaterialSource.ToString().Replace( "Material", ""  ));
			}

			if( this._showUserData ) {
				NameValueCollection userStrings = obj.Attributes.GetUserStrings();
				if( userStrings.Count > 0 ) {
					output += Localization.CommandOrangeObjectInfoUserDataLabel;
					// Each key becomes one entry, and a key with several values lists them joined
					// by semicolons.
					output += string.Join( "", userStrings.AllKeys.Select( r => string.Format( Localization.CommandOrangeObjectInfoUserDataText, r, string.Join( "; ", userStrings.GetValues( r ) ) ) ) );
				}
			}

			return output;
		}

		public override Guid Id =>
			new Guid("{f8e0578d-b0c5-4e98-9979-d1b39ef4c689}");

		public static ShowObjectInfoOnScreen Instance {
			get => _instance;
			private set => _instance = value;
		}

		public override string EnglishName =>
			Localization.CommandOrangeObjectInfo;

		protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
			UsageReporter.Record( UsageId.ShowObjectInfoOnScreen );

			// The flip happens before anything else, so a run while the panel is on turns it off
			// and returns without prompting.
			this._reporter.Enabled = !this._reporter.Enabled;

			if( !this._reporter.Enabled ) {
				RhinoApp.WriteLine( Localization.CommandOrangeObjectInfoTurningOff );
				this.ChangeEventHookupToShowingInfo( false );
				return Result.Success;
			}

			RhinoApp.WriteLine( Localization.CommandOrangeObjectInfoTurningOn );

			OptionGetter getOption = new OptionGetter( doc, Localization.CommandOrangeObjectInfoOptions, this, true, true );
			getOption.AddInteger( Localization.CommandOptionObjectInfoFontSize, 20, 1, 1000 );
			getOption.AddInteger( Localization.CommandOptionObjectInfoNumberOfObjects, 1, 1, 50 );
			// Text color is a number from 1 to 4, mapped below to white, black, gray and red.
			getOption.AddInteger( Localization.CommandOptionObjectInfoInfoTextColor, 1, 1, 4 );
			getOption.AddToggle( Localization.CommandOptionObjectInfoShowObjectLayer, true, Localization.CommandOptionObjectInfoHide, Localization.CommandOptionObjectInfoShow );
			getOption.AddToggle( Localization.CommandOptionObjectInfoShowMaterial, true, Localization.CommandOptionObjectInfoHide, Localization.CommandOptionObjectInfoShow );
			getOption.AddToggle( Localization.CommandOptionObjectInfoShowObjectType, true, Localization.CommandOptionObjectInfoHide, Localization.CommandOptionObjectInfoShow );
			getOption.AddToggle( Localization.CommandOptionObjectInfoShowName, true, Localization.CommandOptionObjectInfoHide, Localization.CommandOptionObjectInfoShow );
			getOption.AddToggle( Localization.CommandOptionObjectInfoShowUserData, true, Localization.CommandOptionObjectInfoHide, Localization.CommandOptionObjectInfoShow );

			getOption.Get();

			this._reporter.FontSize = getOption.GetInteger( Localization.CommandOptionObjectInfoFontSize );
			this._numberOfObjectsToShowInfoFor = getOption.GetInteger( Localization.CommandOptionObjectInfoNumberOfObjects );
			int infoTextColor = getOption.GetInteger( Localization.CommandOptionObjectInfoInfoTextColor );
			this._showObjectType = getOption.GetBool( Localization.CommandOptionObjectInfoShowObjectType );
			this._showLayer = getOption.GetBool( Localization.CommandOptionObjectInfoShowObjectLayer );
			this._showMaterial = getOption.GetBool( Localization.CommandOptionObjectInfoShowMaterial );
			this._showName = getOption.GetBool( Localization.CommandOptionObjectInfoShowName );
			this._showUserData = getOption.GetBool( Localization.CommandOptionObjectInfoShowUserData );

			switch( infoTextColor ) {
				case 1:
					this._reporter.TextColorOfText = Color.White;
					break;
				case 2:
					this._reporter.TextColorOfText = Color.Black;
					break;
				case 3:
					this._reporter.TextColorOfText = Color.Gray;
					break;
				case 4:
					this._reporter.TextColorOfText = Color.Red;
					break;
			}

			RhinoApp.WriteLine(Localization.CommandOrangeObjectInfoInfo);
			this.ChangeEventHookupToShowingInfo();
			return Result.Success;
		}

		/// <summary>
		/// Both directions finish by clearing the panel and _objects. Switching on therefore starts
		/// empty even if objects are already selected, and switching off leaves no stale entries.
		/// </summary>
		void ChangeEventHookupToShowingInfo(bool enable = true) {
			if( enable ) {
				this._reporter.Enabled = true;
				// These RhinoDoc events are static, so selections in any open document reach the
				// handlers, which read the document from the event arguments.
				RhinoDoc.SelectObjects += (this.OnSelectObjects);
				RhinoDoc.DeselectObjects += (this.OnDeselectObjects);
				RhinoDoc.DeselectAllObjects += (this.OnDeselectAllObjects);
				this._reporter.DisableEtoDialog();
				this._objects.Clear();
			}
			else {
				this._reporter.Enabled = false;
				RhinoDoc.SelectObjects -= OnSelectObjects;
				RhinoDoc.DeselectObjects -= OnDeselectObjects;
				RhinoDoc.DeselectAllObjects -= OnDeselectAllObjects;

				this._reporter.DisableEtoDialog();
				this._objects.Clear();
			}
		}

		/// <summary>
		/// Drops every entry and hides the panel without rebuilding any info strings.
		/// </summary>
		void OnDeselectAllObjects( object sender, RhinoDeselectAllObjectsEventArgs rhinoDeselectAllObjectsEventArgs ) {
			this._objects.Clear();
			this._reporter.DisableEtoDialog();
		}
	}
}
