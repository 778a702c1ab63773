using System.Windows.Media;
using BelleLix.HomeModel;
using BelleLix.HomePresenter3D.Presenters;
using BelleLix.HomePresenter3D.Tools;
using BelleLix.Wiring.HighVoltage;

namespace BelleLix.Wiring.Presenter3D
{
	[HomeObject(typeof (BelleLix.Wiring.HighVoltage.LightFixture))]
	public class LightFixturePresenter : HomeProductPresenter
	{
		private readonly BelleLix.Wiring.HighVoltage.LightFixture _light;

		/// <summary>
		/// Конструктор
		/// </summary>
		public LightFixturePresenter(HomeObject homeObject)
			: base(homeObject)
		{
			_light = (BelleLix.Wiring.HighVoltage.LightFixture) homeObject;
		}

		protected override void InitialUpdateContentCore()
		{
			base.InitialUpdateContentCore();
			UpdateLightState();
		}

		protected override void UpdateContentCore(string hint)
		{
			base.UpdateContentCore(hint);
			// Only the "IsOn" hint recolours the light; other hints get just the base update.
			switch (hint)
			{
				case "IsOn":
					UpdateLightState();
					break;
			}
		}

		private void UpdateLightState()
		{
			// Products whose model has no light are left unchanged.
			if (_light.Product.ProductModel.Light == null)
				return;

			// Black light adds nothing to the scene, so a switched-off fitting looks dark without
			// removing its light.
			if (_light.IsOn)
				_light.Product.ProductModel.Light.Color = Colors.White;
			else
				_light.Product.ProductModel.Light.Color = Colors.Black;
		}
	}
}
