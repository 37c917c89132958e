namespace Evtalor.RuntimeSupport.ActiveDirectory.Enumerations
{
    /// <summary>
    /// Extension methods for the <see cref="ExchangeServerProduct"/> enumeration.
    /// </summary>
    public static class ExchangeServerProductExtensions
    {
        /// <summary>
        /// Indicates whether a specified product is Exchange 2007 or later, for feature selection and gating purposes.
        /// </summary>
        /// <param name="product">The product to test.</param>
        /// <returns>True if the product is Exchange 2007 or later.</returns>
        public static bool IsExchange2007OrBetter(this ExchangeServerProduct product)
        {
            // The versions are listed explicitly rather than compared by enum order, so each new
            // product member must be added to every method in this class. Earlier products, and
            // any undefined numeric value, give false.
            if(ExchangeServerProduct.ExchangeServer2007 == product
                || ExchangeServerProduct.ExchangeServer2010 == product
                || ExchangeServerProduct.ExchangeServer2013 == product
                || ExchangeServerProduct.ExchangeServer2016 == product
                || ExchangeServerProduct.ExchangeServer2019 == product
                || ExchangeServerProduct.PostExchangeServer2019 == product)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Indicates whether a specified product is Exchange 2010 or later, for feature selection and gating purposes.
        /// </summary>
        /// <param name="product">The product to test.</param>
        /// <returns>True if the product is Exchange 2010 or later.</returns>
        public static bool IsExchange2010OrBetter(this ExchangeServerProduct product)
        {
            // This uses the same explicit list as above, starting from 2010, and new products must
            // be added here too.
            if(ExchangeServerProduct.ExchangeServer2010 == product
                || ExchangeServerProduct.ExchangeServer2013 == product
                || ExchangeServerProduct.ExchangeServer2016 == product
                || ExchangeServerProduct.ExchangeServer2019 == product
                || ExchangeServerProduct.PostExchangeServer2019 == product)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Indicates whether a specified product is Exchange 2013 or later, for feature selection and gating purposes.
        /// </summary>
        /// <param name="product">The product to test.</param>
        /// <returns>True if the product is Exchange 2013 or later.</returns>
        public static bool IsExchange2013OrBetter(this ExchangeServerProduct product)
        {
            // This is the explicit list from 2013 onwards, and it must be extended whenever a
            // product is added.
            if(ExchangeServerProduct.ExchangeServer2013 == product
                || ExchangeServerProduct.ExchangeServer2016 == product
                || ExchangeServerProduct.ExchangeServer2019 == product
                || ExchangeServerProduct.PostExchangeServer2019 == product)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Indicates whether a specified product is Exchange 2016 or later, for feature selection and gating purposes.
        /// </summary>
        /// <param name="product">The product to test.</param>
        /// <returns>True if the product is Exchange 2016 or later.</returns>
        public static bool IsExchange2016OrBetter(this ExchangeServerProduct product)
        {
            // This is the explicit list from 2016 onwards, and it must be extended whenever a
            // product is added.
            if(ExchangeServerProduct.ExchangeServer2016 == product || ExchangeServerProduct.ExchangeServer2019 == product || ExchangeServerProduct.PostExchangeServer2019 == product)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Indicates whether a specified product is Exchange 2019 or later, for feature selection and gating purposes.
        /// </summary>
        /// <param name="product">The product to test.</param>
        /// <returns>True if the product is Exchange 2019 or later.</returns>
        public static bool IsExchange2019OrBetter(this ExchangeServerProduct product)
        {
            // This list holds only 2019 and the post-2019 value, and it must be extended whenever
            // a product is added.
            if(ExchangeServerProduct.ExchangeServer2019 == product || ExchangeServerProduct.PostExchangeServer2019 == product)
            {
                return true;
            }

            return false;
        }
    }
}
