/*
 * Logs a student into a web learning system through a Selenium-driven Chrome and joins a chosen
 * course's live session once it has started. Main first gets the ID and password, either from
 * credentials.txt or typed at the console, and may store them back. It then asks for a year from 1
 * to 4, a course within that year, and a start time in HH:mm. After a two-step login it opens the
 * course page for that year and course, reloading it every five seconds until a started link is
 * present and the clock has reached the entered time. It then clicks the link, switches to the
 * newest window, and either presses the page's join button or sends Left and Enter keystrokes to
 * the foreground window.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Support.UI;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace LMSJoiner
{
    class Program
    {
        /// <summary>
        /// Everything runs in one pass: console questions first, then login, then the polling loop.
        /// The browser is opened only after every answer is valid, so a bad answer never leaves a
        /// stray window.
        /// </summary>
        static void Main(string[] args)
        {
            string username;
            string password;
            // Decides two later steps. When true, the file is rewritten and Chrome runs normally;
            // when false, the file is deleted and Chrome runs incognito.
            bool saveCredentials = false;

            // The file holds the student ID on its first line and the password on its second, the
            // same layout WriteAllText produces below.
            if (File.Exists("credentials.txt"))
            {
                Console.Write("Should saved login information be used? (Please type 'y' for yes and 'n' for no, without quotes): ");
                string answer = Console.ReadLine().ToLower();

                // Only "y" after lowercasing picks saved data, so "Y" also works. Any other reply,
                // such as "yes" or an empty line, falls through to typing both values.
                if (answer == "y")
                {
                    string[] lines = File.ReadAllLines("credentials.txt");
                    username = lines[0];
                    password = lines[1];
                    // Once the saved pair is used, this flag stays true whatever the next answer
                    // is, so the file is kept and rewritten with the same two lines.
                    saveCredentials = true;
                }
                else
                {
                    Console.Write("Enter your student ID: ");
                    username = Console.ReadLine();
                    Console.Write("Enter your password: ");
                    password = Console.ReadLine();
                }
            }
            else
            {
                Console.Write("Enter your student ID: ");
                username = Console.ReadLine();
                Console.Write("Enter your password: ");
                password = Console.ReadLine();
            }

            // This is asked on every run, including right after the saved data was loaded.
            Console.Write("Should the ID and password be remembered? (Please type 'y' for yes and 'n' for no, without quotes): ");
            string rememberAnswer = Console.ReadLine().ToLower();

            if (rememberAnswer == "y")
            {
                saveCredentials = true;
            }

            if (saveCredentials)
            {
                // Overwrites any earlier file with exactly two lines, ID then password.
                File.WriteAllText("credentials.txt", username + Environment.NewLine + password);
            }
            else if (File.Exists("credentials.txt"))
            {
                // Declining removes an earlier saved pair, so the next run asks for typed input.
                File.Delete("credentials.txt");
            }
            ChromeOptions options = new ChromeOptions();
            if (!saveCredentials)
            {
                // Only an unsaved session runs incognito; a saved one keeps Chrome's normal
                // profile behaviour.
                options.AddArgument("--incognito");
            }
            // Extra Chrome switches from the CHROME_ARGS setting, separated by ';'.
            string chromeArgs = Environment.GetEnvironmentVariable("CHROME_ARGS");
            if (chromeArgs != null)
            {
                // RemoveEmptyEntries drops pieces left by doubled or trailing separators. For
                // example, "--mute-audio;;--start-maximized;" adds two switches.
                options.AddArguments(chromeArgs.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            }

            // Starting at 0, outside 1 to 4, forces the menu to show at least once.
            int level = 0;

            while (level < 1 || level > 4)
            {
                Console.WriteLine("Select the academic year: ");
                Console.WriteLine("1st Year");
                Console.WriteLine("2nd Year");
                Console.WriteLine("3rd Year");
                Console.WriteLine("4th Year");

                // A failed parse sets level to 0, so non-numeric input repeats the menu just as an
                // out-of-range number does.
                if (!int.TryParse(Console.ReadLine(), out level))
                {
                    Console.WriteLine("Please enter a valid number.");
                }
                else if (level < 1 || level > 4)
                {
                    Console.WriteLine("Please enter a number between 1 and 4.");
                }
            }

            // Holds the chosen entry within the year's menu; the later switch on level and this
            // value picks the course page.
            int courseSelection = -1;

            if (level == 1)
            {
                do
                {
                    Console.WriteLine("Select a course: ");
                    Console.WriteLine("1) Basic Linear Algebra");
                    Console.WriteLine("2) Calculus II");
                    Console.WriteLine("3) Discrete Mathematics");
                    Console.WriteLine("4) English II");
                    Console.WriteLine("5) Introduction to Algorithms and Programming");
                    Console.WriteLine("6) Physics II");

                    // The message shows for a failed parse or any number outside 1 to 6. For
                    // example, "7" parses and is at least 1, but it is over 6, so the message
                    // shows. The do-while condition, not this test, makes the menu repeat, and a
                    // failed parse leaves courseSelection at 0.
                    if (!(int.TryParse(Console.ReadLine(), out courseSelection) && courseSelection >= 1) || courseSelection > 6)
                    {
                        Console.WriteLine("You have entered an incorrect input. Please enter a number between 1 and 6.");
                    }

                } while (courseSelection < 1 || courseSelection > 6);
            }
            else if (level == 2)
            {
                do
                {
                    Console.WriteLine("Ders seçiniz: ");
                    Console.WriteLine("1) Introduction to Digital Systems");
                    Console.WriteLine("2) Object Oriented Programming");
                    Console.WriteLine("3) Statistics");
                    Console.WriteLine("4) Systems Programming");

                    // Same test as the first-year menu, but with an upper bound of 4.
                    if (!(int.TryParse(Console.ReadLine(), out courseSelection) && courseSelection >= 1) || courseSelection > 4)
                    {
                        Console.WriteLine("You have entered an incorrect input. Please enter a number between 1 and 4.");
                    }
                } while (courseSelection < 1 || courseSelection > 4);


            }
            else if (level == 3)
            {
                do
                {
                    Console.WriteLine("Ders seçiniz: ");
                    Console.WriteLine("1) Artificial Intelligence ");
                    Console.WriteLine("2) Microprocessors");
                    Console.WriteLine("3) Numerical Analysis");
                    Console.WriteLine("4) Operating Systems");
                    Console.WriteLine("5) Spanish 2 ");

                    // Third-year menu with an upper bound of 5. The fourth-year menu below repeats
                    // this test.
                    if (!(int.TryParse(Console.ReadLine(), out courseSelection) && courseSelection >= 1) || courseSelection > 5)
                    {
                        Console.WriteLine("You have entered an incorrect input. Please enter a number between 1 and 5.");
                    }

                } while (courseSelection < 1 || courseSelection > 5);

            }
            else if (level == 4)
            {
                do
                {
                    Console.WriteLine("Ders seçiniz: ");
                    Console.WriteLine("1) Engineering Management");
                    Console.WriteLine("2) History of the Balkans");
                    Console.WriteLine("3) Microprocessors");
                    Console.WriteLine("4) Numerical Analysis");
                    Console.WriteLine("5) Software Engineering");

                    if (!(int.TryParse(Console.ReadLine(), out courseSelection) && courseSelection >= 1) || courseSelection > 5)
                    {
                        Console.WriteLine("You have entered an incorrect input. Please enter a number between 1 and 5.");
                    }

                } while (courseSelection < 1 || courseSelection > 5);
            }
            else
            {
                Console.WriteLine("Wrong input.");
            }

            bool timeFormatValid = false;
            // Kept as the raw text typed. The polling loop later compares it as a string against
            // the clock, so only the format is checked here.
            string waitTime = "";

            while (!timeFormatValid)
            {
                Console.Write("Please enter the time of the course in the specified format (HH:mm): ");
                waitTime = Console.ReadLine();

                // Exact parsing against "HH:mm" accepts hours 00 to 23 and minutes 00 to 59. For
                // example, "24:00" or "10.30" is rejected and asked for again. The parsed value is
                // discarded.
                if (DateTime.TryParseExact(waitTime, "HH:mm", null, DateTimeStyles.None, out _))
                {
                    timeFormatValid = true;
                }
                else
                {
                    Console.WriteLine("Please enter the time format correctly.");
                }
            }

            // The folder holding chromedriver comes from CHROMEDRIVER_PATH when it is set, and
            // from the fixed fallback path otherwise.
            ChromeDriverService driverService = ChromeDriverService.CreateDefaultService(Environment.GetEnvironmentVariable("CHROMEDRIVER_PATH") ?? @"C:\path\to\chromedriver");
            IWebDriver driver = new ChromeDriver(driverService, options);

            driver.Navigate().GoToUrl("https://lms.university.example/Account/LoginBefore"); // LMS page URL


            // Login takes two pages: the ID is entered and submitted first, and the password field
            // only appears on the page that follows.
            IWebElement inputElement = driver.FindElement(By.Id("UserName"));
            inputElement.SendKeys(username); // student ID
            IWebElement nextButton = driver.FindElement(By.Id("btnLoginName"));
            nextButton.Click();
            // The click can return before the next page has loaded, so the password field is
            // waited for.
            WebDriverWait loginWait = new WebDriverWait(driver, TimeSpan.FromSeconds(30));
            IWebElement passwordElement = loginWait.Until(SeleniumExtras.WaitHelpers.ExpectedConditions.ElementIsVisible(By.Id("Password")));
            passwordElement.SendKeys(password); // Password
            IWebElement loginButton = driver.FindElement(By.Id("btnLoginPass"));
            loginButton.Click();
            // Waits until the password page is replaced, so that opening the course page does not
            // cut the login off before its answer has arrived.
            loginWait.Until(SeleniumExtras.WaitHelpers.ExpectedConditions.StalenessOf(passwordElement));

            // Stays empty unless a case below matches. Both the year and the course have already
            // been limited to each menu's range.
            string courseURL = "";

            if (level == 1)
            {
                switch (courseSelection)
                {
                    case 1:
                        courseURL = "https://lms.university.example/Activity/Index/6D16031BF7636F6250317B884757CFD9"; // Basic Linear Algebra URL
                        break;
                    case 2:
                        courseURL = "https://lms.university.example/Activity/Index/7F9DBB2FCD9553815B31D6AF5AA0B97F"; // Calculus II URL
                        break;
                    case 3:
                        courseURL = "https://lms.university.example/Activity/Index/5D441E087854C080EA651F1427310E1E"; // Discrete Mathematics URL
                        break;
                    case 4:
                        courseURL = "https://lms.university.example/Activity/Index/74417F857E984A4A5EE5D3E1D8D01A56"; // English II URL
                        break;
                    case 5:
                        courseURL = "https://lms.university.example/Activity/Index/2BFCC2002118F69796B34F07E644A725"; // Introduction to Algorithms and Programming URL
                        break;
                    case 6:
                        courseURL = "https://lms.university.example/Activity/Index/678082C2BBB9EA8C20F23B3486AD82DE"; // Physics II URL
                        break;
                    default:
                        Console.WriteLine("Wrong Input");
                        break;
                }
            }
            else if (level == 2)
            {
                switch (courseSelection)
                {

                    case 1:
                        courseURL = "https://lms.university.example/Activity/Index/92A9F5E25E8AAEEF029495E1FA12D357"; // Introduction to Digital Systems URL
                        break;
                    case 2:
                        courseURL = "https://lms.university.example/Activity/Index/BDB7319DC285F2C84B7D677468ED856B"; // Object Oriented Programming URL
                        break;
                    case 3:
                        courseURL = "https://lms.university.example/Activity/Index/65B27B95308B1D26A1A501A8C86D1B70"; // Statistics URL
                        break;
                    case 4:
                        courseURL = "https://lms.university.example/Activity/Index/48CF65A6393B258EB2F250032D5BF128"; // Systems Programming URL
                        break;
                    default:
                        Console.WriteLine("Wrong Input");
                        break;
                }
            }
            else if (level == 3)
            {
                switch (courseSelection)
                {

                    case 1:
                        courseURL = "https://lms.university.example/Activity/Index/0F598219B6BA436A9B5778928681F643"; // Artificial Intelligence URL
                        break;
                    case 2:
                        // Same course page as fourth-year entry 3. The Numerical Analysis page is
                        // likewise shared between years 3 and 4.
                        courseURL = "https://lms.university.example/Activity/Index/DD551BF8B991EE22D315CBB49661F3C7"; // Microprocessor URL
                        break;
                    case 3:
                        courseURL = "https://lms.university.example/Activity/Index/4CC59CA03FC509D580F9CFCBA5925554"; // Numerical Analysis URL
                        break;
                    case 4:
                        courseURL = "https://lms.university.example/Activity/Index/60722F87EB4A1778EC22CA63EFFF63B2"; // Operating Systems URL
                        break;
                    case 5:
                        courseURL = "https://lms.university.example/Activity/Index/BD011529A39F5685CA7453D56B7DCFC2"; // Spanish 2 URL
                        break;
                    default:
                        Console.WriteLine("Wrong Input");
                        break;
                }
            }
            else if (level == 4)
            {
                switch (courseSelection)
                {
                    case 1:
                        courseURL = "https://lms.university.example/Activity/Index/608542F2782579E6BBC4AFA871C26AB2"; // Engineering Management URL
                        break;
                    case 2:
                        courseURL = "https://lms.university.example/Activity/Index/65768970B9D61450CB06E535E3918CA3"; // History of the Balkans URL
                        break;
                    case 3:
                        courseURL = "https://lms.university.example/Activity/Index/DD551BF8B991EE22D315CBB49661F3C7"; // Microprocessor URL
                        break;
                    case 4:
                        courseURL = "https://lms.university.example/Activity/Index/4CC59CA03FC509D580F9CFCBA5925554"; // Numerical Analysis URL
                        break;
                    case 5:
                        courseURL = "https://lms.university.example/Activity/Index/378AA4C177B930366A0C11D0AD76C0D2"; // Software Engineering URL
                        break;
                    default:
                        Console.WriteLine("Wrong Input");
                        break;
                }
            }


            // Opened once. After this, only Refresh reloads it in the loop.
            driver.Navigate().GoToUrl(courseURL);

            // The loop ends only through the break after a join attempt, so the program waits for
            // as long as the start condition stays unmet.
            while (true)
            {
                IWebElement linkElement = null;

                try
                {
                    // FindElement throws when nothing matches, and the catch leaves linkElement
                    // null. A page without the label therefore just waits for the next refresh.
                    linkElement = driver.FindElement(By.XPath("//a[contains(., 'Başladı')]"));
                }
                catch (NoSuchElementException)
                {
                    
                }

                if (linkElement != null)
                {
                    // Reads the h2 under the link's parent and keeps its first
                    // whitespace-separated word. A heading that begins with the label gives
                    // exactly the label, so status matches only when the label comes first.
                    string status = linkElement.FindElement(By.XPath("..//h2")).Text.Split()[0];
                    // Joins only when both conditions hold: the clock's "HH:mm" has reached the
                    // entered time and the label reads "Başladı". Both strings are two-digit
                    // "HH:mm", so they compare in time order as text. A program started after that
                    // minute, or a label that appears late, still joins at the next poll.
                    if (string.CompareOrdinal(DateTime.Now.ToString("HH:mm"), waitTime) >= 0 && status == "Başladı")
                    {
                        linkElement.Click();
                        // The pause gives the window opened by the click time to appear before
                        // WindowHandles is read.
                        Thread.Sleep(5000);

                        // Switches to the last handle in the list, taken here as the window the
                        // click opened. Later lookups and the URL check then act on it.
                        driver.SwitchTo().Window(driver.WindowHandles.Last());

                        // The URL prefix tells apart the live-class host, which has a join button,
                        // from any other page the link leads to.
                        if (driver.Url.StartsWith("https://campus.perculus8.example"))  //check if its an in-class
                        {
                            WebDriverWait wait = new WebDriverWait(driver, TimeSpan.FromSeconds(30));
                            

                            // This fixed pause comes before the 30-second visibility wait, so the
                            // button is looked for at least five seconds after the switch.
                            Thread.Sleep(5000);
                            IWebElement joinButton = wait.Until(SeleniumExtras.WaitHelpers.ExpectedConditions.ElementIsVisible(By.CssSelector(".join-button span")));

                            joinButton.Click();
                        }
                        else
                        {
                            Thread.Sleep(5000);
                            // These keystrokes go to whichever window has operating-system focus,
                            // not through the driver. Chrome must be in the foreground for Left
                            // and then Enter to reach it.
                            System.Windows.Forms.SendKeys.SendWait("{LEFT}");
                            Thread.Sleep(5000);
                            System.Windows.Forms.SendKeys.SendWait("{ENTER}");
                        }



                        // One join attempt ends polling, whichever branch ran.
                        break;
                    }

                }


                Thread.Sleep(5000);
                // Reloading replaces the page, so elements found in this pass are not reused. Each
                // pass looks up the link and reads its status again.
                driver.Navigate().Refresh();
            }

            // Keeps the process waiting for Enter. The driver is never quit, so the browser stays
            // open until then.
            Console.ReadLine();
        }
    }
}
