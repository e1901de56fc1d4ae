-- Stand-in tables of the areas outside the Bond module that it reads: contacts and employees.
create table Contact (ContactKey integer primary key autoincrement, FirstName text, MiddleName text, LastName text);
create table Employee (EmployeeID integer primary key autoincrement);
