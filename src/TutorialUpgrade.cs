/// <summary>
/// One shared flag, false until something sets it.
/// </summary>
public class TutorialUpgrade
{
    public static bool isTutorial;
}
