/*
 * Request body listing the usernames, one Detail each, to delete.
 */
using System.Collections.Generic;

public class DeleteUserRequest
{
    public IEnumerable<Detail> Details { get; set; }

    public class Detail
    {
        public string Username { get; set; }
    }
}
