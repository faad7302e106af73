/*
 * Builds the two smaller scenes on their own, apart from the shared main-scene run. The test bed
 * gets a SceneRun with the helper, which the using statement disposes at the end. The samples
 * scene runs without a helper and is ended by EngineHost.Quit in finally.
 */
using System.Reflection;
using UnityEngine;
using Xunit;
using static HelperFixture;

/// <summary>
/// The test bed and the samples scenes as Player.exe builds them.
/// </summary>
public class SceneTests
{
    [Fact]
    public void A13_SpaceStartsAScanInTheTestBed()
    {
        using var run = new SceneRun(Scenes.TestBed);
        // Space alone starts the scan, which shows up in the helper's output.
        EngineHost.Key(KeyCode.Space);
        Assert.True(Until(() => run.Printed("Start device watcher")));
        // TestBed never disposes its models; their pipes are closed for the tests that follow.
        var bed = run.Root.GetComponent<TestBed>();
        ((ModelsManager)typeof(TestBed).GetField("manager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bed)).Dispose();
    }

    [Fact]
    public void A14_SamplesShowTheChoiceAndShapeWhatIsTyped()
    {
        var root = Scenes.Samples();
        root.SetActive(true);
        try
        {
            var button = EngineHost.Find("Samples/Dropdowns/Button");
            var text = EngineHost.Find("Samples/Dropdowns/Text").GetComponent<TMPro.TMP_Text>();
            Assert.True(EngineHost.Click(button, false));
            // Clicking before any choice is made gives the error text.
            Assert.Equal("Error: Please make a selection", text.text);
            Assert.True(EngineHost.Choose(EngineHost.Find("Samples/Dropdowns/WithPlaceholder"), 2));
            Assert.True(EngineHost.Choose(EngineHost.Find("Samples/Dropdowns/Plain"), 1) && EngineHost.Click(button, false));
            Assert.Equal("Selected values:\n1 - 2", text.text);

            var digits = EngineHost.Find("Samples/Digits");
            Assert.True(EngineHost.Type(digits, "a1-2 3"));
            // The digits field drops every other character, so "a1-2 3" keeps 123.
            Assert.Equal("123", digits.GetComponent<TMPro.TMP_InputField>().text);
            var phone = EngineHost.Find("Samples/Phone");
            Assert.True(EngineHost.Type(phone, "12a34567890123"));
            // The phone field keeps only digits, and only the first ten of them, so 1234567890123
            // becomes (123) 456-7890.
            Assert.Equal("(123) 456-7890", phone.GetComponent<TMPro.TMP_InputField>().text);
        }
        finally
        {
            EngineHost.Quit();
        }
    }
}
