// Stand-in for the DotNetSeleniumExtras.WaitHelpers package, which the NuGet registry here does not serve: only the members that LMSJoiner calls.
using OpenQA.Selenium;
using System;

namespace SeleniumExtras.WaitHelpers
{
    public static class ExpectedConditions
    {
        // Returns the element once it is displayed, else null so that WebDriverWait keeps polling.
        public static Func<IWebDriver, IWebElement> ElementIsVisible(By locator)
        {
            return driver =>
            {
                try
                {
                    IWebElement element = driver.FindElement(locator);
                    return element.Displayed ? element : null;
                }
                catch (StaleElementReferenceException)
                {
                    return null;
                }
            };
        }

        // Returns true once the element's page has been replaced, which makes any call on the element throw.
        public static Func<IWebDriver, bool> StalenessOf(IWebElement element)
        {
            return driver =>
            {
                try
                {
                    _ = element.Enabled;
                    return false;
                }
                catch (StaleElementReferenceException)
                {
                    return true;
                }
            };
        }
    }
}
