using MELNEDOR.PUN.Shooter;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
	[Fact]
	public void EquipAndUnequipShowOnTheOtherCopy()
	{
		Room room = new Room(2);
		PlayerShooterNetwork owner = room.players[0], other = room.players[1];

		owner.StartCoroutine(owner.ChangeWeapon(room.weapon, room.ammo));
		room.Frames(2);
		Assert.Same(room.weapon, other.currentWeapon);
		Assert.Same(room.ammo, other.currentAmmo);
	}
}
