-- Sample data for the example: contacts, employees and one application of each family.
insert or ignore into Contact (ContactKey, FirstName, MiddleName, LastName) values (2, 'Ada', 'M', 'Moss');
insert or ignore into Contact (ContactKey, FirstName, MiddleName, LastName) values (3, 'Ben', 'J', 'Ortiz');
insert or ignore into Employee (EmployeeID) values (1);
insert or ignore into Employee (EmployeeID) values (2);
insert or ignore into Application (ApplicationKey, CDRProductFamily, CDRProductFamilyApplicationKey) values (2, 7, 1);
insert or ignore into BuildingApplication (BuildingApplicationKey, ApplicationNumber, Application) values (1, 'B-1001', 2);
insert or ignore into Application (ApplicationKey, CDRProductFamily, CDRProductFamilyApplicationKey) values (3, 7, 2);
insert or ignore into BuildingApplication (BuildingApplicationKey, ApplicationNumber, Application) values (2, 'B-1002', 3);
insert or ignore into Application (ApplicationKey, CDRProductFamily, CDRProductFamilyApplicationKey) values (4, 3, 1);
insert or ignore into PlanningApplication (PlanningApplicationKey, ApplicationNumber, Application) values (1, 'P-2001', 4);
insert or ignore into Application (ApplicationKey, CDRProductFamily, CDRProductFamilyApplicationKey) values (5, 8, 1);
insert or ignore into ProjectApplication (ProjectApplicationKey, ApplicationNumber, Application) values (1, 'J-3001', 5);
insert or ignore into Application (ApplicationKey, CDRProductFamily, CDRProductFamilyApplicationKey) values (6, 2, 1);
insert or ignore into UseApplication (UseApplicationKey, ApplicationNumber, Application) values (1, 'U-4001', 6);
