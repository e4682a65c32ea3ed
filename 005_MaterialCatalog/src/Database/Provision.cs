namespace MaterialCatalog.Database.Provision
{
}
