// Stand-in for the DotNetSeleniumExtras.WaitHelpers package, which the NuGet registry here does not serve: only the member that LMSJoiner calls.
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
    }
}
