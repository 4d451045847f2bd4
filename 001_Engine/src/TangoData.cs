/*
 * Enumerates gift outcome statuses and the two client platforms.
 */
namespace Engine
{
	public enum TangoGiftStatus
	{
		Success,
		Expired,
		AlreadyCollected,
		FriendDailyLimitHit,
		GlobalDailyLimitHit,
		NotFriend
	}

	public enum TangoPlatforms
	{
		Android,
		iOS
	}
}
