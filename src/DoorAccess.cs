/// <summary>
/// A door is a slide block: SetActive(true) slides it open to finalPosition, SetActive(false) back.
/// </summary>
public class DoorAccess : SlideBlock
{
}
