-- The database of PcTimer: the tables and columns that Password.cs and Usage.cs read and write.
-- Times are text "mm:ss"; login is a yes/no flag; the first row is the admin code (timeAlloc '0').
CREATE TABLE Login(id INTEGER PRIMARY KEY AUTOINCREMENT, pw TEXT, timeAlloc TEXT, timeLeft TEXT, login BOOLEAN NOT NULL DEFAULT 0);
CREATE TABLE UsedDate(id INTEGER PRIMARY KEY AUTOINCREMENT, userId INTEGER, inTime TEXT, outTime TEXT, outDate TEXT);
CREATE TABLE Company(x TEXT, y TEXT, z TEXT);
INSERT INTO Login(pw, timeAlloc) VALUES('admin', '0');
