using CustomerSubscriptionDashBoard.Data;
using CustomerSubscriptionDashBoard.Entities;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace CustomerSubscriptionDashBoard.Tests;

/// <summary>
/// The program as Program.cs joins it, on the MariaDB that .ci/run starts.
/// </summary>
public class AppFixture : WebApplicationFactory<Program>
{
    public T Db<T>(Func<DBcontext, T> read)
    {
        using var scope = Services.CreateScope();
        return read(scope.ServiceProvider.GetRequiredService<DBcontext>());
    }

    public Service AddService(telecomCompany company = telecomCompany.Zain, string checkUsersApi = "")
    {
        var service = new Service
        {
            Id = Guid.NewGuid(), Name = "svc-" + Guid.NewGuid().ToString("N")[..8], url = "http://127.0.0.1/",
            CheckUsersAPI = checkUsersApi, company = company,
            CreatedDate = DateTime.Now, UpdatedDate = DateTime.Now, dateLive = DateTime.Now
        };
        Db(db => { db.Services.Add(service); return db.SaveChanges(); });
        return service;
    }

    public static string NewPhone() => "9" + Random.Shared.Next(10000000, 99999999);
}

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFixture> { }
