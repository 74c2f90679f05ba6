/// <summary>
/// Enums for app request action types and states, and for profile image sizes.
/// </summary>
public enum FBAppRequestActionType {
	Send = 0,
	AskFor = 1,
	Turn = 2,
	Undefined = 3
}

public enum FBAppRequestState {
	Pending = 0,
	Deleted = 1
}

public enum FacebookProfileImageSize {
	large = 0,
	normal = 1,
	small = 2,
	square = 3
}
