-- Initial rows of an instance database, formatted with: {0} the privileges of Administrators,
-- {1} the privileges of Everyone, {2} the audited failures of Everyone on the document space,
-- {3} the permissions of Administrators and {4} the permissions of Everyone on the document space.
INSERT INTO Actor (ACRID, Name, Type, GID, Allowed, Denied) VALUES
	('S-1-5-32-544', 'Administrators', 1, 'S-1-5-32-544', {0}, 0),
	('S-1-1-0', 'Everyone', 1, 'S-1-1-0', {1}, 0);
INSERT INTO Document (DID, OwnerACRID, InheritPermission, InheritAudit) VALUES (0, 'S-1-5-32-544', 0, 0);
INSERT INTO DocumentPermission (DID, ACRID, Allow, DisAllow) VALUES (0, 'S-1-5-32-544', {3}, 0), (0, 'S-1-1-0', {4}, 0);
INSERT INTO DocumentAudit (DID, ACRID, Success, Fail) VALUES (0, 'S-1-1-0', 0, {2});
