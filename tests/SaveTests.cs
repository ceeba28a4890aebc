using Xunit;

public class SaveTests : GameTest
{
	[Fact]
	public void MoneyAddedIsReadBackThroughTheEncryptedSave()
	{
		ToLobby();
		int before = csKey.GetMoney();
		csKey.AddMoney(250);
		Assert.Equal(before + 250, csKey.GetMoney());
		NoExceptions();
	}
}
