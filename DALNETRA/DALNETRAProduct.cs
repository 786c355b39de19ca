/*
 * Defines product codes as static unsigned fields filled by the static constructor, giving each
 * product a distinct number from 0 to 19. kULDefaultProduct shares 0 with kULValdavanProduct. As a
 * result, DALNETRARegistrationInfo.clear, which stores the default, leaves a record naming that
 * product. kULNProducts is given 18.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

[assembly: Guid("ea0a9401-f9f3-4350-bf25-0d968e577206")]
[assembly: AssemblyVersion("1.0.3806.17504")]
[assembly: AssemblyFileVersion("1.0.3806.17504")]
[assembly: CLSCompliant(true)]
[assembly: ComVisible(false)]

namespace DALNETRA
{
	public class DALNETRAProduct
	{
		public static uint kULValdavanProduct;

		public static uint kULEurekaProduct;

		public static uint kULMedicalProduct;

		public static uint kULDalnoDexProduct;

		public static uint kULExpressProduct;

		public static uint kULCaldariaProduct;

		public static uint kULAccioProduct;

		public static uint kULAccioIPodProduct;

		public static uint kULDranoroProduct;

		public static uint kULMidrangeProduct;

		public static uint kULIxvorixProduct;

		public static uint kULCEDProduct;

		public static uint kULCEDLiteProduct;

		public static uint kULCEDProProduct;

		public static uint kULConciseProduct;

		public static uint kULDranoroAdvancedProduct;

		public static uint kULCEDPlusThesaurusProduct;

		public static uint kULRenmelixManualProduct;

		public static uint kULRenmelixGeneralProduct;

		public static uint kULCollinsProduct;

		public static uint kULNProducts;

		public static uint kULDefaultProduct;

		public DALNETRAProduct()
		{
		}

		/// <summary>
		/// The fields are assigned here rather than declared const. Readers such as
		/// DALNETRARegistrationInfo.clear see these numbers once the runtime has initialized the
		/// type, which happens before first access. mProduct is written to the native record by a
		/// plain int cast, and every value here fits.
		/// </summary>
		static DALNETRAProduct()
		{
			DALNETRAProduct.kULNProducts = 18u;
			DALNETRAProduct.kULCollinsProduct = 19u;
			DALNETRAProduct.kULRenmelixGeneralProduct = 18u;
			DALNETRAProduct.kULRenmelixManualProduct = 17u;
			DALNETRAProduct.kULCEDPlusThesaurusProduct = 16u;
			DALNETRAProduct.kULDranoroAdvancedProduct = 15u;
			DALNETRAProduct.kULConciseProduct = 14u;
			DALNETRAProduct.kULCEDProProduct = 13u;
			DALNETRAProduct.kULCEDLiteProduct = 12u;
			DALNETRAProduct.kULCEDProduct = 11u;
			DALNETRAProduct.kULIxvorixProduct = 10u;
			DALNETRAProduct.kULMidrangeProduct = 9u;
			DALNETRAProduct.kULDranoroProduct = 8u;
			DALNETRAProduct.kULAccioIPodProduct = 7u;
			DALNETRAProduct.kULAccioProduct = 6u;
			DALNETRAProduct.kULCaldariaProduct = 5u;
			DALNETRAProduct.kULExpressProduct = 4u;
			DALNETRAProduct.kULDalnoDexProduct = 3u;
			DALNETRAProduct.kULMedicalProduct = 2u;
			DALNETRAProduct.kULEurekaProduct = 1u;
			DALNETRAProduct.kULValdavanProduct = 0u;
			DALNETRAProduct.kULDefaultProduct = 0u;
		}
	}
}
