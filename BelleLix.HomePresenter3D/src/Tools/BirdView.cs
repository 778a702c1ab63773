/*
 * Turns mouse and keyboard input into a camera transform that first translates and then rotates
 * about the origin. Middle-drag and plain arrows pan, left-drag and Shift+arrows change pitch and
 * roll, and the wheel and PageUp/PageDown scale the Z offset. Drags act only between mouse down,
 * which captures the mouse, and mouse up.
 */
using System;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using System.Windows;
using BelleLix.MathEx;

namespace BelleLix.HomePresenter3D.Tools
{
	public class BirdView : CameraViewBase
	{
		private Point _previousPosition2D;
		private Quaternion _pitch;
		private Quaternion _roll;
		private Transform3DGroup _transform = new Transform3DGroup();
		private TranslateTransform3D _translate = new TranslateTransform3D();
		private AxisAngleRotation3D _rotation = new AxisAngleRotation3D();

		/// <summary>
		/// Screen-space steps for the arrow keys; screen Y grows downward, so up is -1.
		/// </summary>
		private readonly Vector LEFT_OFFSET = new Vector(-1, 0);
		private readonly Vector RIGHT_OFFSET = new Vector(1, 0);
		private readonly Vector UP_OFFSET = new Vector(0, -1);
		private readonly Vector DOWN_OFFSET = new Vector(0, 1);

		public BirdView(Trackport3D trackport) 
		{
			// Transform3DGroup applies its children in order, so the translated position is then
			// turned about the origin, orbiting rather than spinning in place.
			_transform.Children.Add(_translate);
			_transform.Children.Add(new RotateTransform3D(_rotation));
		}

		public Transform3D Transform
		{
			get { return _transform; }
		}

		#region Mouse event handlers

		protected override void OnMouseDown(object sender, MouseEventArgs e)
		{
			CaptureMouse();
			_previousPosition2D = e.GetPosition(EventSource);
		}

		protected override void OnMouseUp(object sender, MouseEventArgs e)
		{
			ReleaseMouse();
		}

		protected override void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (!IsMouseCaptured)
			{
				return;
			}

			Point position = e.GetPosition(EventSource);
			Vector offset = position - _previousPosition2D;

			if (e.MiddleButton == MouseButtonState.Pressed)
			{
				Translate(offset);
			}
			else if (e.LeftButton == MouseButtonState.Pressed)
			{
				Rotate(offset);
			}

			// Storing the position on each move makes every offset a per-event delta.
			_previousPosition2D = position;
		}

		protected override void OnMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// One wheel notch (Delta 120) gives Zoom(-12), which scales OffsetZ by about 0.89, so
			// wheeling forward moves closer.
			Zoom(-e.Delta * 0.1);
		}

		#endregion

		private void Translate(Vector offset)
		{
			// The screen offset is taken back through the current rotation so panning follows the
			// view, then scaled by 0.1 with X negated.
			Vector3D vector = offset.ToVector3D();
			Quaternion q = new Quaternion(_rotation.Axis, _rotation.Angle);
			vector = vector.InverseRotate(q);
			_translate.OffsetX -= vector.X * 0.1;
			_translate.OffsetY += vector.Y * 0.1;
		}

		private void Rotate(Vector offset)
		{
			// Each pixel turns 0.3 degrees. Pitch is wrapped to -180..180 and capped above at 89.
			// Angle is never negative: a pitch below zero reads as an axis along -X, so the sign
			// comes from the axis.
			double pitchAngle = (_pitch.Axis.X < 0 ? -_pitch.Angle : _pitch.Angle) - offset.Y * 0.3;
			pitchAngle = Math.IEEERemainder(pitchAngle, 360);

			if (pitchAngle > 89)
			{
				pitchAngle = 89;
			}

			_pitch = new Quaternion(MathUtil.XAxis, pitchAngle);

			double rollAngle = _roll.Angle - offset.X * 0.3;
			// Roll is wrapped and then raised by 360: from 10 degrees, a 50-pixel drag to the
			// right gives 10 - 15 = -5, stored as 355.
			rollAngle = Math.IEEERemainder(rollAngle, 360) + 360;
			_roll = new Quaternion(MathUtil.ZAxis, rollAngle);

			// In roll * pitch, the pitch about X is applied first and then the roll about Z;
			// copying the product's axis and angle updates the live rotation.
			Quaternion total = _roll * _pitch;
			_rotation.Angle = total.Angle;
			_rotation.Axis = total.Axis;
		}

		private void Zoom(double delta)
		{
			double zoomAmount = _translate.OffsetZ;
			// Exponential scaling keeps each step proportional to the current distance; PageDown's
			// Zoom(1) multiplies it by about 1.01.
			zoomAmount *= Math.Exp(delta / 100);
			_translate.OffsetZ = zoomAmount.LimitToRange(5, 250);
		}

		public void FitToContent(Rect contentBounds)
		{
			if (contentBounds.Width <= 0 || contentBounds.Height <= 0)
			{
				return;
			}

			Point center = contentBounds.GetCenter();
			double maxDimension = ((Vector)contentBounds.Size).Length;

			// 90% of half the diagonal must fit half the field of view: 300 by 400 bounds at 45
			// degrees give 225 / tan 22.5° ≈ 543, which is not held to Zoom's 5..250 range.
			_translate.OffsetZ = maxDimension / 2 * 0.9 / Math.Tan(MathUtil.DegreesToRadians(CurrentCamera.FieldOfView) / 2);
			_translate.OffsetX = center.X;
			_translate.OffsetY = center.Y;
		}

		protected override void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Left:
					// With Shift, an arrow rotates by a 10-pixel step (3 degrees); without it, the
					// view pans by one pixel.
					if ((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.None)
					{
						Rotate(LEFT_OFFSET * 10);
					}
					else
					{
						Translate(LEFT_OFFSET);
					}
					break;
				case Key.Right:
					if ((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.None)
					{
						Rotate(RIGHT_OFFSET * 10);
					}
					else
					{
						Translate(RIGHT_OFFSET);
					}
					break;
				case Key.Up:
					if ((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.None)
					{
						Rotate(UP_OFFSET * 10);
					}
					else
					{
						Translate(UP_OFFSET);
					}
					break;
				case Key.Down:
					if ((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.None)
					{
						Rotate(DOWN_OFFSET * 10);
					}
					else
					{
						Translate(DOWN_OFFSET);
					}
					break;
				case Key.PageUp:
					Zoom(-1);
					break;
				case Key.PageDown:
					Zoom(1);
					break;
				default:
					return;
			}
			e.Handled = true;
		}
	}
}
