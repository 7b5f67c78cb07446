namespace DalviDor.Services.Types;

/// <summary>
/// The contact field the address book searches. Name comes first: it is the default, and the
/// search view is the one shown at start.
/// </summary>
public enum SearchBy
{
    Name,
    Company,
    Email,
    Group
}

/// <summary>
/// EmailCompose is not the default, so that setting ContactPicker at start changes the mode.
/// </summary>
public enum ViewMode
{
    EmailCompose = 1,
    ContactPicker = 2
}

public enum EmailTarget
{
    To,
    CC,
    BCC
}

public class GroupItem
{
    public string Name { get; set; }
    public string Id { get; set; }
}
