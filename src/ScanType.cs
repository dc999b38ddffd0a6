// which declarations a scan of the source collects: user types first, then base classes, members, user base class members
internal enum ScanType
{
	UserTypes,
	BaseClasses,
	Members,
	UserBaseClassMembers
}
