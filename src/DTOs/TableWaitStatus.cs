/*
 * Carries one flag saying whether a table must wait for others.
 */
namespace MenuOnlineFendanix.DTOs;

public class TableWaitStatus
{
    public bool MustWaitForOthers { get; set; }
}
