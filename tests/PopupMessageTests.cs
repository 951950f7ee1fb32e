using SerializableData;
using Xunit;

// A1: the typed popup payload carries its type and value to the popups that test ItemType.
public class PopupMessageTests
{
    [Fact]
    public void CreateKeepsTheTypeAndTheValue()
    {
        PopupMessage message = PopupMessage.Create(new GymPopupMessage { myItem = "Dumbbell", myLocation = "Gym" });

        Assert.Equal(typeof(GymPopupMessage), message.ItemType);
        Assert.Equal("Dumbbell", ((GymPopupMessage)message.ValueUntyped).myItem);
    }
}
