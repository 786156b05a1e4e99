// The library's example: adds a country, a state and two cities through the repository, then
// prints the state's cities and a duplicate check's answer.
// Usage: dotnet run --project example -- "CONNECTION STRING"
using System;
using System.Data;
using System.Linq;
using DAL;
using DAL.Models;
using DAL.Models.Request;

var repository = new CustomerMasterRepository(new DbContext(args[0]));

await repository.InsertIntoCountryAsync(new CustomerMasterRequestContext { CountryName = "India", CountryCode = "IN" });
int countryId = Convert.ToInt32((await repository.FetchCountryAsync()).Rows.Cast<DataRow>().Last(r => (string)r["CountryName"] == "India")["CountryId"]);

await repository.InsertIntoStateAsync(new CustomerMasterRequestContext { CountryId = countryId, State = "Gujarat", StateCode = "GJ" });
int stateId = Convert.ToInt32((await repository.FetchStateAsync(new CustomerMasterRequestContext { CountryId = countryId })).Rows.Cast<DataRow>().Last(r => (string)r["State"] == "Gujarat")["StateId"]);

await repository.InsertIntoCityAsync(new CustomerMasterRequestContext { StateID = stateId, City = "Rajkot" });
await repository.InsertIntoCityAsync(new CustomerMasterRequestContext { StateID = stateId, City = "Surat" });

Console.WriteLine("Cities of Gujarat:");
foreach (DataRow city in (await repository.FetchCityAsync(new CustomerMasterRequestContext { StateID = stateId })).Rows)
    Console.WriteLine($"  {city["CityId"]} {city["City"]}");

bool duplicate = await repository.CheckDuplicateCityAsync(new CustomerMasterRequestContext { StateID = stateId, City = "Surat" });
Console.WriteLine($"Is a new city named Surat in Gujarat a duplicate? {duplicate}");
