/*
 * An owned value type whose street, index, post office, city and country columns are stored with
 * the owning entity.
 */
using Microsoft.EntityFrameworkCore;
using System;
using BriveMex.DataModel;

namespace BriveMex.DataModel.Models
{
  [Owned]
  public class Address
  {
    public string Street { get; set; }
    public string Index { get; set; }
    public string PostOffice { get; set; }
    public string City { get; set; }
    public string Country { get; set; }
  }
}
