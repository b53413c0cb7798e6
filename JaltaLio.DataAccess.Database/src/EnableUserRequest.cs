/*
 * Request body pairing each username with a flag that enables or disables that user.
 */
using System.Collections.Generic;

public class EnableUserRequest
{
    public IEnumerable<Detail> Details { get; set; }

    public class Detail
    {
        public string Username { get; set; }

        public bool Enable { get; set; }
    }
}
