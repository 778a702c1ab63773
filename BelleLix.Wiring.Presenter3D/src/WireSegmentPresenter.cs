/*
 * Draws a wire segment as one Petzold cylinder from the local origin to the segment's end
 * location, with thickness, side count and colour picked by the wire's electric type. The cylinder
 * is made once and placed in the content at the first update; later updates only reset its
 * properties.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.HomePresenter3D.Presenters;
using BelleLix.HomePresenter3D.Tools;
using BelleLix.Wiring.HighVoltage;
using Petzold.Media3D;

namespace BelleLix.Wiring.Presenter3D
{
	[HomeObject(typeof (WireSegment))]
	public class WireSegmentPresenter : HomeObjectPresenter
	{
		private WireSegment _wireSegment;
		private readonly Cylinder _cylinder = new Cylinder();

		/// <summary>
		/// Конструктор
		/// </summary>
		public WireSegmentPresenter(HomeObject ho)
			: base(ho)
		{
			_wireSegment = (WireSegment) ho;
		}

		/// <summary>
		/// Обновление графики
		/// </summary>
		protected override void InitialUpdateContentCore()
		{
			Content.Content = _cylinder.Content;
		}

		protected override void UpdateContentCore(string hint)
		{
			// Визуализация
			var startPoint = new Point3D(0.0, 0.0, 0.0);
			Point3D endPoint = _wireSegment.EndLocation;
			// Low voltage is tested first, so a type both helpers accept is drawn green; 20.0 /
			// 1000.0 gives radius 0.02.
			if (ElectricTypeHelper.IsLowVoltage(_wireSegment.Wire.ElectricType))
			{
				_cylinder.Slices = 3;
				_cylinder.Radius1 = 20.0 / 1000.0;
				_cylinder.Material = new DiffuseMaterial(new SolidColorBrush(Colors.Green));
				_cylinder.BackMaterial = new DiffuseMaterial(new SolidColorBrush(Colors.Green));
			}
			else if (ElectricTypeHelper.IsHighVoltage(_wireSegment.Wire.ElectricType))
			{
				_cylinder.Slices = 3;
				_cylinder.Radius1 = 20.0 / 1000.0;
				_cylinder.Material = new DiffuseMaterial(new SolidColorBrush(Colors.Blue));
				_cylinder.BackMaterial = new DiffuseMaterial(new SolidColorBrush(Colors.Blue));
			}
			else
			{
				// Any other type gets a thicker five-sided grey tube of radius 0.05.
				_cylinder.Slices = 5;
				_cylinder.Radius1 = 50.0 / 1000.0;
				_cylinder.Material = new DiffuseMaterial(new SolidColorBrush(Colors.Gray));
				_cylinder.BackMaterial = new DiffuseMaterial(new SolidColorBrush(Colors.Gray));
			}

			// An equal end radius keeps the shape a straight tube rather than a cone.
			_cylinder.Radius2 = _cylinder.Radius1;
			_cylinder.Point1 = startPoint;
			_cylinder.Point2 = endPoint;
		}
	}
}
