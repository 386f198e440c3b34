// DataService.cs imports both Flurl and Newtonsoft.Json, which each define NullValueHandling;
// its SetQueryParams call means Flurl's.
global using NullValueHandling = Flurl.NullValueHandling;
