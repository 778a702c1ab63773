using System.Windows.Media;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.HomePresenter3D.Presenters;
using BelleLix.HomePresenter3D.Tools;
using BelleLix.Wiring.HighVoltage;

namespace BelleLix.Wiring.Presenter3D
{
	[HomeObject(typeof (LightFixture))]
	public class LightFixturePresenter : HomeProductPresenter
	{
		private readonly LightFixture _light;

		/// <summary>
		/// Конструктор
		/// </summary>
		public LightFixturePresenter(HomeObject homeObject)
			: base(homeObject)
		{
			_light = (LightFixture) homeObject;
		}

		/// <summary>
		/// This lamp's own light, in its own copy of the product's model.
		/// </summary>
		private Light _ownLight;

		protected override void InitialUpdateContentCore()
		{
			base.InitialUpdateContentCore();
			UseOwnModel();
			UpdateLightState();
		}

		/// <summary>
		/// Every lamp of a product shares the product's model, so each one gets a copy of it;
		/// switching one lamp then leaves the others as they are.
		/// </summary>
		private void UseOwnModel()
		{
			var model = _light.Product.ProductModel;
			if (model == null || model.Light == null || Content.Content == null)
				return;

			Model3D copy = Content.Content.Clone();
			_ownLight = FindLight(Content.Content, copy, model.Light);
			Content.Content = copy;
		}

		private static Light FindLight(Model3D original, Model3D copy, Light light)
		{
			if (original == light)
				return (Light)copy;

			var group = original as Model3DGroup;
			for (int i = 0; group != null && i < group.Children.Count; i++)
			{
				var found = FindLight(group.Children[i], ((Model3DGroup)copy).Children[i], light);
				if (found != null)
					return found;
			}
			return null;
		}

		protected override void UpdateContentCore(string hint)
		{
			base.UpdateContentCore(hint);
			// "IsOn" recolours the light, and a new model gets its own copy first; other hints get
			// just the base update.
			switch (hint)
			{
				case "ProductModel":
					UseOwnModel();
					UpdateLightState();
					break;
				case "IsOn":
					UpdateLightState();
					break;
			}
		}

		private void UpdateLightState()
		{
			// Products whose model has no light are left unchanged.
			if (_ownLight == null)
				return;

			// Black light adds nothing to the scene, so a switched-off fitting looks dark without
			// removing its light.
			_ownLight.Color = _light.IsOn ? Colors.White : Colors.Black;
		}
	}
}
