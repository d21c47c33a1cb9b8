/*
 * Wraps a list of User objects under one property named User.
 */
using System.Collections.Generic;

namespace Module.Identity.Models
{
    public class Users
    {
        public List<User> User { get; set; }
    }
}
